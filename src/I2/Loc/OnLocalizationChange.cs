/*
 * Contract for objects that subscribe to, unsubscribe from and react to localization changes.
 */
namespace I2.Loc {
	public interface OnLocalizationChange
	{
        void SubscribeToLocalization();
        void UnsubscribeFromLocalization();
        void OnLocalizationChange();
	}
}
