/*
 * Inclusive integer range. CheckRange returns true only when the value lies between minValue and
 * maxValue, both ends included, so with a range of 1 to 3 the value 3 passes and 4 fails. A range
 * whose minValue exceeds its maxValue accepts nothing.
 */
using UnityEngine;

public struct ValueRange {
    public int minValue;
    public int maxValue;

    public ValueRange(int minValue, int maxValue) {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public bool CheckRange(int value) {
        if (value > maxValue || value < minValue) {
            return false;
        }
        if (minValue <= value && value <= maxValue) {
            return true;
        }
        return false;
    }

}
