namespace StubsPlaceholder { }
