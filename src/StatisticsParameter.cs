/*
 * Defines three serialized stat holders used by MonsterData: a single value, a min/max range, and
 * a success ratio shown as a percentage.
 */
using System;

[System.Serializable]
public class StatisticsParameter{
    public int parameterValue
    {
        get;
        set;
    }
}

[System.Serializable]
public class StatisticsParameterInRange
{
    public int parameterValueMin
    {
        get;
        set;
    }
    public int parameterValueMax
    {
        get;
        set;
    }

    /// <summary>
    /// A minimum of 0 counts as unset, so the first value fills both ends. For example, starting
    /// from 0/0, 12 gives 12/12, and 8 then gives 8/12.
    /// </summary>
    public void UpdateValues(int value)
    {
        if (value < parameterValueMin || parameterValueMin == 0)
        {
            parameterValueMin = value;
        }
        if (value > parameterValueMax)
        {
            parameterValueMax = value;
        }
    }

    /// <summary>
    /// A single number is shown when the minimum and maximum are equal.
    /// </summary>
    public string GetStringValueInRange()
    {
        if (parameterValueMin != parameterValueMax)
        {
            return parameterValueMin.ToString() + "-" + parameterValueMax.ToString();
        }
        else
        {
            return parameterValueMin.ToString();
        }
    }
}

[System.Serializable]
public class StatisticsParameterResultative
{

    public int parameterValue
    {
        get;
        set;
    }
    public int parameterValueCount
    {
        get;
        set;
    }

    /// <summary>
    /// The getter recomputes the rate on every read, so a value set through the setter is replaced
    /// at the next read. For example, 1 success in 3 gives 33.33, and no results gives 0.
    /// </summary>
    public float parameterValueResult
    {
        set
        {
            this._parameterValueResult = value;
        }
        get
        {
            if (parameterValueCount != 0)
            {
                _parameterValueResult = parameterValue * 100f / parameterValueCount;
                _parameterValueResult = (float)Math.Round(_parameterValueResult, 2);
            }
            else
            {
                _parameterValueResult = 0;
            }
            return this._parameterValueResult;
        }
    }
    public float _parameterValueResult;

    /// <summary>
    /// Every call counts as one attempt, and only a true result counts as a success.
    /// </summary>
    public void AddResult(bool result)
    {
        if (result == true)
        {
            parameterValue += 1;
        }
        parameterValueCount += 1;
    }
}
