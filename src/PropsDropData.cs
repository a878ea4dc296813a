/*
 * Serializable table of prop drop entries that can pick one prop, weighted by dropChance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct PropsDropData
{
    public List<PropData> propData;

    public PropsDropData(List<PropData> propData)
    {
        this.propData = propData;
    }

    public PropData GetPropByChance(List<Props> list)
    {
        // A single candidate returns its entry from this table; if it is missing, the weighted
        // pick below runs.
        if (list.Count == 1)
        {
            for (int i = 0; i < propData.Count; i++)
            {
                if(propData[i].propEnum == list[0])
                {
                    return propData[i];
                }
            }
        }

        PropsDropData pdd = new PropsDropData();
        pdd.propData = new List<PropData>();
        int sum = 0;
        // Candidates come from the global table rather than this one.
        Global.dungeonBuilder.propsDropData.propData.ForEach(x => { if (list.Contains(x.propEnum)){pdd.propData.Add(x);sum += x.dropChance;}});
        // The upper bound is exclusive for ints, so the number lies in 1..sum. With chances 10 and
        // 30, 1 to 10 picks the first and 11 to 40 picks the second.
        int number = UnityEngine.Random.Range(1, sum + 1);

        pdd.propData.Sort((x, y) => x.dropChance.CompareTo(y.dropChance));

        sum = 0;
        for (int i = 0; i < pdd.propData.Count; i++)
        {
            sum += pdd.propData[i].dropChance;
            if(sum >= number)
            {
                return pdd.propData[i];
            }
        }
        // With no candidates, a Random entry with a chance of 100 is returned.
        if(pdd.propData.Count == 0)
        {
            pdd.propData.Add(new PropData(Props.Random, 100, new ValueRange(1, 100), false, 0, 0));
        }
        return pdd.propData.Count == 1 ? pdd.propData[0] : pdd.propData[UnityEngine.Random.Range(0, pdd.propData.Count)];
    }
}
