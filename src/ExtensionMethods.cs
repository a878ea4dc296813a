/*
 * Static extension helpers used across the game. They cover reflection lookups, equality tests
 * against argument lists, float and vector tolerance checks, random picks and in-place shuffles,
 * rich-text color and size tags, hex color conversion, tween-driven window pops and alpha fades,
 * event trigger wiring, and transform searches. The methods hold no shared state, though a few
 * build on others: GetArrayElements uses EqualsArrayElement, RemoveSize uses GetFontSize,
 * ChangeImageAlpha uses SetAlpha, and the transform searches recurse into themselves. Inventory
 * helpers treat a slot with a null item as empty.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class ExtensionMethods
{
    /// <summary>
    /// Reads a public field by name and, if its value is null, tries a public property of the same
    /// name. A property alone is never reached: with no such field, or a null name, the result is
    /// null. A null obj throws before the try block.
    /// </summary>
    public static object GetPropertyValue(this object obj, string propertyName)
    {
        if (propertyName != null && (obj.GetType().GetField(propertyName) != null))
        {
            try
            {
                return obj.GetType().GetField(propertyName).GetValue(obj) ?? obj.GetType().GetProperty(propertyName)?.GetValue(obj, null);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                // Rethrowing after logging keeps the original exception visible to callers.
                throw;
            }
        }
        else { return null; }
    }

    /// <summary>
    /// Only the first character changes, e.g. "sword" becomes "Sword"; null or empty input yields
    /// an empty string.
    /// </summary>
    public static string UppercaseFirst(this string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }
        return char.ToUpper(str[0]) + str.Substring(1);
    }

    /// <summary>
    /// Not an extension: false as soon as any argument is null, true for an empty argument list.
    /// </summary>
    public static bool IsNotNull(params object[] args)
    {
        foreach (var item in args)
        {
            if (item == null)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Strict subclass test on the runtime type, so an object whose type is exactly T, or a T that
    /// is an interface, gives false.
    /// </summary>
    public static bool Inherits<T>(this object obj)
    {
        return (obj.GetType().IsSubclassOf(typeof(T)));
    }

    public static bool IsOrInherits<T>(this object obj)
    {
        // The is test adds the exact type and implemented interfaces that IsSubclassOf rejects.
        return ((obj.GetType().IsSubclassOf(typeof(T))) | (obj is T));
    }

    /// <summary>
    /// Boxed numbers compare by type as well as value, so an int 3 does not equal a long 3L.
    /// </summary>
    public static bool EqualsOne(this object obj, params object[] args)
    {
        foreach (var item in args)
        {
            if (obj.Equals(item))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same test over any Array; GetArrayElements uses it to match an index against its int[] of
    /// wanted indices.
    /// </summary>
    public static bool EqualsArrayElement(this object obj, Array array)
    {
        foreach (var item in array)
        {
            if (obj.Equals(item))
                return true;
        }
        return false;
    }

    /// <summary>
    /// True only when obj equals every argument; an empty list gives true.
    /// </summary>
    public static bool EqualsAll(this object obj, params object[] args)
    {
        foreach (var item in args)
        {
            if (!obj.Equals(item))
                return false;
        }
        return true;
    }
    /// <summary>
    /// True when obj equals none of the arguments.
    /// </summary>
    public static bool NotEqualsAll(this object obj, params object[] args)
    {
        foreach (var item in args)
        {
            if (obj.Equals(item))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Equals is called on the argument, so a null argument throws.
    /// </summary>
    public static bool ContainsOne(this Array array, params object[] args)
    {
        foreach (var item1 in args)
        {
            foreach (var item2 in array)
            {
                if (item1.Equals(item2))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Result follows array order; order, duplicates and out-of-range values in args are ignored.
    /// For {a, b, c} and args (2, 0, 5) the result is {a, c}.
    /// </summary>
    public static T[] GetArrayElements<T>(this T[] array, params int[] args)
    {
        var list = new List<T>();
        for (int i = 0; i < array.Length; i++)
        {
            if (i.EqualsArrayElement(args))
            {
                list.Add(array[i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// True when the gap exceeds precision, so true means the floats are not within tolerance.
    /// </summary>
    public static bool CompareFloat(this float number, float value, float precision)
    {
        return Mathf.Abs(number - value) > precision;
    }

    public static bool CompareVector(this Vector3 vec, Vector3 vector, float precision = 0.01f)
    {
        var precisionText = precision.ToString(CultureInfo.InvariantCulture);
        // Decimals in precision set the rounding: 0.01 prints as "0.01", the dot is at index 1, so
        // decimalLength is 4 - 1 - 1 = 2 and components use "F2".
        var decimalLength = precisionText.Contains(".") ? precisionText.Length - precisionText.IndexOf(".") - 1 : 0;
        // Each component is rounded by formatting and reparsing, so the check below runs on
        // rounded values.
        Vector2 x = new Vector2(float.Parse((vec.x).ToString("F" + decimalLength)), float.Parse((vector.x).ToString("F" + decimalLength)));
        Vector2 y = new Vector2(float.Parse((vec.y).ToString("F" + decimalLength)), float.Parse((vector.y).ToString("F" + decimalLength)));
        Vector2 z = new Vector2(float.Parse((vec.z).ToString("F" + decimalLength)), float.Parse((vector.z).ToString("F" + decimalLength)));

        // True only when all three rounded components differ by at most precision; here true means
        // close.
        return (Mathf.Abs(x.x - x.y) <= precision &
            Mathf.Abs(y.x - y.y) <= precision &
            Mathf.Abs(z.x - z.y) <= precision);
    }

    /// <summary>
    /// Linear scan for the cell whose world position, with z dropped, is nearest. Strict &lt; keeps
    /// the first of equal distances; an empty array returns 0 with distance still float.MaxValue.
    /// </summary>
    public static int NearestElement(this InventoryCell[] array, Vector2 position, out float distance)
    {
        distance = float.MaxValue;
        int index = 0;
        for (int i = 0; i < array.Length; i++)
        {
            var ditanceTemp = Vector2.Distance(position, (Vector2)array[i].gameObject.transform.position);
            if (ditanceTemp < distance)
            {
                distance = ditanceTemp;
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// Same nearest-position search over toggle buttons.
    /// </summary>
    public static int NearestElement(this MyToggleButton[] array, Vector2 position, out float distance)
    {
        distance = float.MaxValue;
        int index = 0;
        for (int i = 0; i < array.Length; i++)
        {
            var ditanceTemp = Vector2.Distance(position, (Vector2)array[i].gameObject.transform.position);
            if (ditanceTemp < distance)
            {
                distance = ditanceTemp;
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// Fisher-Yates in place: as n walks down, slot n swaps with a random index in [0, n], so every
    /// permutation is equally likely. Length 0 or 1 is left unchanged.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        var n = array.Length;
        var k = 0;
        var rng = new System.Random();
        while (n > 1)
        {
            n--;
            k = rng.Next(n + 1);
            T tempValue = array[k];
            array[k] = array[n];
            array[n] = tempValue;
        }
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, giving an index in [0, Length); an empty
    /// array makes index 0 and the access throws.
    /// </summary>
    public static T RandomElement<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static T RandomElement<T>(this List<T> array)
    {
        return array[UnityEngine.Random.Range(0, array.Count)];
    }

    public static void Shuffle<T>(this List<T> array)
    {
        var n = array.Count;
        var k = 0;
        var rng = new System.Random();
        while (n > 1)
        {
            n--;
            k = rng.Next(n + 1);
            T tempValue = array[k];
            array[k] = array[n];
            array[n] = tempValue;
        }
    }

    /// <summary>
    /// Counts slots with a null item; CheckInventoryItems(Bag) only asks whether this count is
    /// above zero.
    /// </summary>
    public static int EmptySlotCount(this Bag bag)
    {
        int i = 0;
        for (int j = 0; j < bag.items.Length; j++)
        {
            if (bag.items[j].item == null)
            {
                i++;
            }
        }

        return i;
    }

    /// <summary>
    /// Two hex digits per channel: Color32(255, 0, 0, 255) gives
    /// "&lt;color=#FF0000FF&gt;text&lt;/color&gt;", or "&lt;color=#FF0000&gt;" with enableAlpha
    /// false.
    /// </summary>
    public static string SetColor(this string text, Color32 color, bool enableAlpha = true)
    {
        return "<color=#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + (enableAlpha ? color.a.ToString("X2") : string.Empty) + ">" + text + "</color>";
    }
    /// <summary>
    /// Reads the hex between "color=#" and the first '&gt;', removes that opening tag and all
    /// closing tags, and recurses until none remain. For "&lt;color=#FF0000FF&gt;Hi&lt;/color&gt;":
    /// startIndex 8, '&gt;' at 16, color "FF0000FF", result "Hi".
    /// </summary>
    public static string RemoveColor(this string text)
    {
        if (text.Contains("color=#"))
        {
            var startIndex = text.IndexOf("color=#") + 7;
            var length = text.IndexOf('>');
            string color = text.Substring(startIndex, length - startIndex);
            text = text.Replace(string.Format("<color=#{0}>", color), string.Empty);
            text = text.Replace("</color>", string.Empty);
            text = text.RemoveColor();
        }
        return text;
    }
    /// <summary>
    /// For "&lt;size=12&gt;Hi&lt;/size&gt;" and 20: startIndex is 1 + 5 = 6, '&gt;' is at 8, size
    /// is "12", and "size=12" becomes "size=20". Untagged text is wrapped instead.
    /// </summary>
    public static string SetSize(this string text, int fontSize)
    {
        if (text.Contains("size="))
        {
            var startIndex = text.IndexOf("size=") + 5;
            var length = text.IndexOf('>');
            string size = text.Substring(startIndex, length - startIndex);
            text = text.Replace(string.Format("size={0}", size), string.Format("size={0}", fontSize));
        }
        else
        {
            text = string.Format("<size={0}>{1}</size>", fontSize, text);
        }

        return text;
    }
    /// <summary>
    /// Returns 0 without a size tag, which RemoveSize reads as no tag; non-numeric content makes
    /// int.Parse throw.
    /// </summary>
    public static int GetFontSize(this string text)
    {
        if (text.Contains("size="))
        {
            var startIndex = text.IndexOf("size=") + 5;
            var length = text.IndexOf('>');
            string size = text.Substring(startIndex, length - startIndex);
            return int.Parse(size);
        }
        else
        {
            return 0;
        }
    }

    public static string RemoveSize(this string text)
    {
        var currentSize = text.GetFontSize();
        if (currentSize == 0)
        {
            return text;
        }
        text = text.Replace(string.Format("<size={0}>", currentSize), string.Empty);
        text = text.Replace("</size>", string.Empty);
        return text;
    }

    /// <summary>
    /// Not an extension: an int in [0, max).
    /// </summary>
    public static int RandomNumber(int max)
    {
        return UnityEngine.Random.Range(0, max);
    }

    /// <summary>
    /// Expects eight hex digits in RRGGBBAA order with no leading '#', so ColorToHex output needs
    /// its '#' stripped; shorter or non-hex input throws.
    /// </summary>
    public static Color32 HexToColor(this string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// Alpha is always included, e.g. Color32(0, 128, 255, 255) gives "#0080FFFF".
    /// </summary>
    public static string ColorToHex(this Color32 color)
    {
        return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + (color.a.ToString("X2"));
    }

    /// <summary>
    /// GetComponentsInChildren includes the object itself but skips inactive children, which keep
    /// their layer.
    /// </summary>
    public static void SetLayer(this GameObject obj, int layer)
    {
        var childrens = obj.GetComponentsInChildren<Transform>();
        foreach (var item in childrens)
        {
            item.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Unit vector from position toward vec; equal points give the zero vector.
    /// </summary>
    public static Vector3 Direction(this Vector3 vec, Vector3 position)
    {
        return (vec - position).normalized;
    }

    /// <summary>
    /// Maps world X/Z to a grid cell with X negated and Y ignored: (2.4, 0, 3.6) becomes (-2, 4).
    /// </summary>
    public static Vector2 TranslateVector(this Vector3 vector)
    {
        Vector2 temp = new Vector2(Mathf.RoundToInt(-vector.x), Mathf.RoundToInt(vector.z));
        return temp;
    }

    // MathHelper's grid conversions as extensions (MathHelper is a MonoBehaviour, so it cannot
    // hold them).
    public static Vector2 TranslateVector(this BaseEntity entity)
    {
        return MathHelper.TranslateVector(entity);
    }

    public static Vector3 TranslateVector(this Vector2 vector)
    {
        return MathHelper.TranslateVector(vector);
    }

    /// <summary>
    /// Vector3.zero means use the current local scale. The object grows to 102.5% of that over 0.1
    /// s, then the completion callback settles it back over another 0.1 s.
    /// </summary>
    public static void OpenWindowAnimation(this GameObject gameObject, Vector3 defaultSize)
    {
        Vector3 tempScale;

        if (defaultSize == Vector3.zero)
        {
            tempScale = gameObject.transform.localScale;
        }
        else
        {
            tempScale = defaultSize;
        }

        LeanTween.scale(gameObject, tempScale * 1.025f, 0.1f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
        {
            LeanTween.scale(gameObject, tempScale, 0.1f).setEase(LeanTweenType.easeOutQuad);
        };
    }
    /// <summary>
    /// Grows to the current scale divided by 0.95 (about 105.3%) and returns to the starting scale;
    /// the object is neither shrunk nor hidden here.
    /// </summary>
    public static void CloseWindowAnimation(this GameObject gameObject)
    {
        var tempScale = gameObject.transform.localScale;
        LeanTween.scale(gameObject, tempScale / 0.95f, 0.1f).setEase(LeanTweenType.easeInCubic).onComplete = () => { LeanTween.scale(gameObject, tempScale, 0.1f).setEase(LeanTweenType.easeOutQuad); };
    }

    public static void ChangeImageAlpha(this Image[] image, float endValue, float time)
    {
        for (int i = 0; i < image.Length; i++)
        {
            // A per-iteration copy gives each closure its own index; capturing i would leave every
            // callback using its value after the loop.
            var tempIndex = i;
            // Tweens from the current color to the same color with the new alpha, so only alpha
            // moves.
            LeanTween.value(image[i].gameObject, (Color val) => { image[tempIndex].color = val; }, image[i].color, SetAlpha(image[i].color, endValue), time);
        }
    }

    public static Transform GetTransform(this Transform[] transforms, string name)
    {
        foreach (var item in transforms)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Reuses or adds an EventTrigger, and every call appends a new entry, so adding the same
    /// action twice makes it fire twice.
    /// </summary>
    public static void AddEvent(this GameObject gameobject, EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> action)
    {

        EventTrigger trigger = gameobject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameobject.gameObject.AddComponent<EventTrigger>();
        }

        if (trigger.triggers == null)
        {
            trigger.triggers = new List<EventTrigger.Entry>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = triggerType;
        entry.callback.AddListener(action);

        trigger.triggers.Add(entry);
    }

    public static Color SetAlpha(this Color color, float value)
    {
        return new Color(color.r, color.g, color.b, value);
    }

    /// <summary>
    /// Keyed by object name; the first component found under a name wins and later duplicates are
    /// skipped.
    /// </summary>
    public static Dictionary<string, T> GetChildrenAsDictionary<T>(this GameObject obj) where T : UnityEngine.Object
    {
        var dict = new Dictionary<string, T>();
        var arr = obj.GetComponentsInChildren<T>();
        for (int i = 0; i < arr.Length; i++)
        {
            T existing;
            if (!dict.TryGetValue(arr[i].name, out existing))
            {
                dict.Add(arr[i].name, arr[i]);
            }
        }
        return dict;
    }

    /// <summary>
    /// Not an extension: returns the first component of type T on any active GameObject, so T may
    /// be an interface. Scan order is not defined; default(T) comes back when nothing matches.
    /// </summary>
    public static T FindInterface<T>()
    {
        GameObject[] objs = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < objs.Length; i++)
        {
            T ucbi = objs[i].GetComponent<T>();
            if (ucbi != null)
            {
                return ucbi;
            }
        }
        return default(T);
    }

    /// <summary>
    /// True as soon as one cell is empty; an empty array gives false.
    /// </summary>
    public static bool CheckInventoryItems(this InventoryCell[] cells)
    {
        for (var i = 0; i < cells.Length; i++)
        {
            if (cells[i].item == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same free-slot test over a bag's slots.
    /// </summary>
    public static bool CheckInventoryItems(this Bag bag)
    {
        for (int i = 0; i < bag.items.Length; i++)
        {
            if (bag.items[i].item == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Transform.Find checks direct children, or a slash path, before the depth-first recursion;
    /// the parent itself is never matched.
    /// </summary>
    public static Transform FindDeepChildByName(this Transform parent, string name)
    {
        Transform result = parent.Find(name);
        if (result != null)
        {
            return result;
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            result = parent.GetChild(i).FindDeepChildByName(name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// The starting transform is tested before its descendants, unlike FindDeepChildByName.
    /// </summary>
    public static Transform FindDeepChildByTag(this Transform parent, string tagName)
    {
        Transform result = parent;
        if (result.tag == tagName)
        {
            return result;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            result = parent.GetChild(i).FindDeepChildByTag(tagName);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the nearest ancestor with the name, or null past the root; the starting transform is
    /// not tested.
    /// </summary>
    public static Transform FindParentByName(this Transform parent, string name)
    {
        Transform result = parent.parent;
        if (result == null)
        {
            return null;
        }
        if (result != null && result.name == name)
        {
            return result;
        }
        result = parent.parent.FindParentByName(name);
        if (result != null)
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Enum.GetName gives null for a value that is not one defined member, such as a flag
    /// combination.
    /// </summary>
    public static string GetEnumString(this Enum value)
    {
        return Enum.GetName(value.GetType(), value);
    }

    /// <summary>
    /// First match in GetComponentsInChildren order, or null; inactive children are not searched.
    /// </summary>
    public static T GetComponentInChildren<T>(this GameObject obj, string name) where T : UnityEngine.Object
    {
        var arr = obj.GetComponentsInChildren<T>();
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i].name == name)
            {
                return arr[i];
            }
        }
        return null;
    }
}
