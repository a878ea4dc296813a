/*
 * Keeps one persistent component that drives the Galaxy SDK. Update pumps ProcessData every frame,
 * and on the first frame the user is signed in it logs the persona name and requests stats and
 * achievements once. Game code reaches it through inst and calls SetStats, SetAchievementsByStats,
 * SetAchievements or ResetAll. Each of the SDK calls in those methods is wrapped so that an
 * exception only produces a log line. Only the surviving instance shuts the SDK down when it is
 * destroyed.
 */
using System;
using Galaxy.Api;
using UnityEngine;

public class GalaxySDK : MonoBehaviour
{
    private static GalaxySDK _instance;
    private bool showed;

    public static GalaxySDK inst
    {
        get
        {
            // Lazy lookup for callers that run before Awake has registered an instance; it returns
            // null if no GalaxySDK exists in the scene.
            if (_instance == null)
            {
                _instance = FindObjectOfType<GalaxySDK>();
                if (_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if(this != _instance)
        {
            // A later copy destroys its whole GameObject, which keeps the first instance as the
            // only live one.
            Destroy(gameObject);
            return;
        }
    }

    public void SetStats(string name, int value)
    {
        try
        {
            // Only raises a stat: it writes only when the new value exceeds the current one, so
            // lower values are ignored. StoreStatsAndAchievements is not called here, so the
            // change waits for a later store.
            if (GalaxyInstance.Stats().GetStatInt(name) < value)
            {
                GalaxyInstance.Stats().SetStatInt(name, value);
                Debug.Log("SetStat: " + name + " ...OK...");
            }
        }
        catch (Exception)
        {
            Debug.Log("SetStat: " + name + " ...ERROR...");
        }
    }

    public void SetAchievementsByStats(string achName, string achStats, int value)
    {
        try
        {
            // Unlocks achName once the stat achStats reaches the threshold. For example, a stat of
            // 5 with value 5 unlocks and 4 does not. The store below runs either way.
            if (GalaxyInstance.Stats().GetStatInt(achStats) >= value)
            {
                GalaxyInstance.Stats().SetAchievement(achName);
                Debug.Log("SetAchievement: " + achName + " ...OK...");
            }
        }
        catch (Exception)
        {
            Debug.Log("SetAchievement: " + achName + " ...ERROR...");
        }
        try
        {
            GalaxyInstance.Stats().StoreStatsAndAchievements();
            Debug.Log("StoreStatsAndAchievements: ...OK...");
        }
        catch (Exception)
        {
            Debug.Log("StoreStatsAndAchievements: ...ERROR...");
        }
    }

    public void SetAchievements(string name)
    {
        try
        {
            Galaxy.Api.GalaxyInstance.Stats().SetAchievement(name);
            Debug.Log("SetAchievement: "+ name + " ...OK...");
        }
        catch (Exception)
        {
            Debug.Log("SetAchievement: " + name + " ...ERROR...");
        }
        try
        {
            Galaxy.Api.GalaxyInstance.Stats().StoreStatsAndAchievements();
            Debug.Log("StoreStatsAndAchievements: ...OK...");
        }
        catch (Exception)
        {
            Debug.Log("StoreStatsAndAchievements: ...ERROR...");
        }
    }

    private void Update()
    {
        try
        {
            GalaxyInstance.ProcessData();
        }
        catch (Exception) { }

        try
        {
            // Probe calls: if either throws, the rest of this frame is skipped.
            GalaxyInstance.User().SignedIn();
            GalaxyInstance.User().IsLoggedOn();
        }
        catch (Exception)
        {
            return;
        }

        // showed makes the persona log and the stats request happen once per instance lifetime.
        if (GalaxyInstance.User().SignedIn() && !showed)
        {
            showed = true;
            Debug.Log("GOG PERSON NAME: " + Galaxy.Api.GalaxyInstance.Friends().GetPersonaName());

            try
            {
                Galaxy.Api.GalaxyInstance.Stats().RequestUserStatsAndAchievements();
                Debug.Log("RequestUserStatsAndAchievements: ...OK...");
            }
            catch (Exception)
            {
                Debug.Log("RequestUserStatsAndAchievements: ...ERROR...");
            }
        }
    }

    public void ResetAll()
    {
        try
        {
            Galaxy.Api.GalaxyInstance.Stats().ResetStatsAndAchievements();
            Debug.Log("ResetStatsAndAchievements: ...OK...");
        }
        catch (Exception)
        {
            Debug.Log("ResetStatsAndAchievements: ...ERROR...");
        }
        try
        {
            Galaxy.Api.GalaxyInstance.Stats().StoreStatsAndAchievements();
            Debug.Log("StoreStatsAndAchievements: ...OK...");
        }
        catch (Exception)
        {
            Debug.Log("StoreStatsAndAchievements: ...ERROR...");
        }
    }

    private void OnDestroy()
    {
        // Destroying a rejected duplicate must not shut the SDK down for the live instance.
        if (this != _instance)
        {
            return;
        }
        Galaxy.Api.GalaxyInstance.Shutdown(true);
    }
}
