/*
 * Bounded pool such as health or mana: current is kept between 0 and max, and the owning entity is
 * notified through UpdateResources on every actual change. Changing max rescales current in
 * proportion, and every max assignment refreshes the action bar.
 */
using FullSerializer;
using UnityEngine;

public class Resource {
	[fsIgnore]
	public BaseEntity character;

	[fsProperty]
	private int _current;
	[fsProperty]
	private int _max;

	public Resource() { }
	public Resource(int current, int max) {
		this._max = max;
		this._current = Mathf.Clamp(current, 0, max);
	}

	public int current {
		get { return _current; }
		set {
			if (value != _current) {
				if (value > max)
					_current = max;
				else if (value < 0)
					_current = 0;
				else
					_current = value;
				// Character must be set before any change, since it is notified here.
				character.UpdateResources();
			}
		}
	}

	public int max {
		get { return _max; }
		set {
			if (_max > 0 && value > 0) {
				// For example, 30 of 40 with max set to 60 gives a ratio of 1.5 and current 45; a
				// value of zero or less with a nonzero max changes nothing.
				float change = (float)value / (float)_max;
				_max = value;
				current = Mathf.RoundToInt(current * change);
			} else if (_max == 0) {
				_max = value;
				current = _max;
			}
			ActionBar.inst.HealthUpdate();
			ActionBar.inst.ManaUpdate();
		}
	}

	public void ResetCurrentValue() {
		current = max;
	}
	
	public float GetPercent() {
		return (float)current / (float)max * 100;
	}

	public int ValueToMax() {
		return max - current;
	}
}
