// Stand-in for the GOG Galaxy SDK (Galaxy.Api): not the SDK. There is no Galaxy client on this machine, so Init fails, nobody is ever signed in, and every call but Shutdown throws GalaxyInstance.Error, as src/ already catches (the splash falls back to English, GalaxySDK skips the stats).
using System;

namespace Galaxy.Api
{
    public class InitParams
    {
        public readonly string clientID;
        public readonly string clientSecret;

        public InitParams(string clientID, string clientSecret)
        {
            this.clientID = clientID;
            this.clientSecret = clientSecret;
        }
    }

    public interface IUser
    {
        void SignInGalaxy();
        bool SignedIn();
        bool IsLoggedOn();
    }

    public interface IApps
    {
        string GetCurrentGameLanguage();
    }

    public interface IFriends
    {
        string GetPersonaName();
    }

    public interface IStats
    {
        void RequestUserStatsAndAchievements();
        int GetStatInt(string name);
        void SetStatInt(string name, int value);
        void SetAchievement(string name);
        void StoreStatsAndAchievements();
        void ResetStatsAndAchievements();
    }

    /// <summary>
    /// Init always throws (no client to connect to), so the SDK is never initialized and the
    /// interface accessors and ProcessData throw too. Shutdown is allowed at any time.
    /// </summary>
    public static class GalaxyInstance
    {
        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }

        public static void Init(InitParams initParams)
        {
            if (initParams == null) throw new ArgumentNullException(nameof(initParams));
            throw new Error("Galaxy: no Galaxy client is installed or running on this machine");
        }

        public static void Shutdown(bool unloadModule) { }

        public static IUser User() { throw NotInitialized(); }
        public static IApps Apps() { throw NotInitialized(); }
        public static IFriends Friends() { throw NotInitialized(); }
        public static IStats Stats() { throw NotInitialized(); }
        public static void ProcessData() { throw NotInitialized(); }

        static Error NotInitialized()
        {
            return new Error("Galaxy: the SDK is not initialized (Init failed: no Galaxy client)");
        }
    }
}
