/*
 * Internal tween target contract: applies a progress value, reports duration and whether time
 * scale is ignored, checks its target and handles finishing.
 */
using System;
using Object = UnityEngine.Object;

namespace UnityEngine.UI.Extensions.Tweens
{
	internal interface ITweenValue
	{
		void TweenValue (float floatPercentage);
		bool ignoreTimeScale { get; }
		float duration { get; }
		bool ValidTarget ();
		void Finished ();
	}
}
