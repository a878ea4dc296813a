/*
 * Stores a stat's initial value, which FullSerializer persists, and a current value; changing
 * initial shifts current by the same amount, so the gap between them is kept.
 */
using FullSerializer;
using System;
using UnityEngine;

public class BaseStat {
	[fsProperty]
	private int _initial;
	public BaseStat() { }
	public BaseStat(int initial, int current) {
		this.initial = initial;
		this.current = current;
	}

	public int initial {
		get { return _initial; }
		set{
            // Zero counts as unset, so the first nonzero assignment sets both values; otherwise
            // initial 10 and current 7, then initial 12, gives current 9.
            if (_initial == 0) {
                current = value;
                _initial = value;
            } else {
                current += (value - _initial);
                _initial = value;
            }
		}
	}

	public int current {
		get;
		set;
	}

	public BaseStat ResetStat() {
		current = initial;
		return this;
	}
	public virtual float GetResist(Character character) {
		throw new System.NotImplementedException();
	}
	public override string ToString() {
		return current.ToString();
	}
}
