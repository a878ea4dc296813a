/*
 * Converts between Unity world positions and tilemap grid coordinates, where grid x is the negated
 * world x and grid y is world z. The grid-to-world overloads negate x back and set height to zero,
 * so a round trip gives the rounded original. The other members serialize two-dimensional arrays
 * as nested lists, copy to and from the SimpleVector types, search point sets for nearest pairs,
 * turn offsets into a Direction, pick texture-atlas UVs and draw bounded random integers. Every
 * member is static and keeps no state between calls.
 */
using UnityEngine;
using System.Collections.Generic;


/*
 * Helper class for simple mathematic operations 
 * Contains the basic mathematic operations which I use for my project. 
 */
public class MathHelper : MonoBehaviour
{

    /* Get the grid coordinates from entity;
     * Takes Vector3 position from the entity and
     * converts them to appropriate grid coordinates for the tilemap using Vector2. 
     * params in: Entity entity (Entity on the map to convert in coordinates)  
     * returns: Vector2 (coordinate position on the map)
     * */
    public static Vector2 TranslateVector(BaseEntity entity)
    {
        // Casting to int truncates toward zero before the sign flip, so position (2.7, 0, 3.4)
        // gives (-2, 3), while the Vector3 overload below rounds and gives (-3, 3) for the same
        // point.
        Vector2 vector = new Vector2(-(int)entity.gameObject.transform.position.x, (int)entity.gameObject.transform.position.z);
        return vector;
    }

    /* Get the grid coordinates from entity;
    * Takes Vector3 position from the entity and
    * converts them to appropriate grid coordinates for the tilemap using Vector2. 
    * params in: Vector3 vector (Vector3 entity position on the map to convert in coordinates)  
    * returns: Vector2 (coordinate position on the map)
    * */
    public static Vector2 TranslateVector(Vector3 vector)
    {
        // Mathf.RoundToInt sends exact halves to the even integer, so x = 2.5 maps to -2 and z =
        // 3.5 maps to 4.
        Vector2 result = new Vector2(Mathf.RoundToInt(-vector.x), Mathf.RoundToInt(vector.z));
        return result;
    }

    // converts an array of positions to grid coordinates
    public static Vector2[] TranslateVector(Vector3[] vector)
    {
        Vector2[] result = new Vector2[vector.Length];
        for (int i = 0; i < vector.Length; i++)
        {
            result[i] = new Vector2(Mathf.RoundToInt(-vector[i].x), Mathf.RoundToInt(vector[i].z));
        }
        return result;
    }

    // serialize array to list
    public static List<List<T>> SerializableArray<T>(T[,] array)
    {
        // Rows follow the first dimension: a 2 by 3 array becomes two inner lists of three items
        // each, in index order. A null array gives null rather than an empty list.
        if (array == null) return null;

        List<List<T>> result = new List<List<T>>();
        for (int i = 0; i < array.GetLength(0); i++)
        {
            result.Add(new List<T>());
            for (int j = 0; j < array.GetLength(1); j++)
            {
                result[i].Add(array[i, j]);
            }
        }
        return result;
    }

    // deserialize list to array
    public static T[,] DeserializeArray<T>(List<List<T>> list)
    {
        if (list == null) return null;

        // The column count comes from the first row only, so an empty outer list makes list[0]
        // throw, rows longer than the first are cut short, and a shorter row throws on list[i][j].
        T[,] result = new T[list.Count, list[0].Count];
        for (int i = 0; i < result.GetLength(0); i++)
        {
            for (int j = 0; j < result.GetLength(1); j++)
            {
                result[i, j] = list[i][j];
            }
        }

        return result;
    }


    /* Get the Vector3 coordinates from entity;
     * Takes Vector2 coordinates from the tilemap and
     * converts them to Vector3 Unity coordinates on the screen/level. 
     * params in: Vector2 vector (Vector3 entity position on the map to convert in coordinates)  
     * returns: Vector3 (Vector2 coordinate position to  Vector3 on the Unity level)
     * */
    public static Vector3[] TranslateVector(Vector2[] vector)
    {
        Vector3[] result = new Vector3[vector.Length];
        for (int i = 0; i < vector.Length; i++)
        {
            // Grid to world: x is negated back and grid y becomes world z at height 0, so grid
            // (-2, 3) becomes (2, 0, 3).
            result[i] = new Vector3(Mathf.RoundToInt(-vector[i].x), 0, Mathf.RoundToInt(vector[i].y));
        }
        return result;
    }

    /// <summary>
    /// Returns true as soon as any element of listA equals any element of listB, and false when
    /// either list is empty or no pair matches. Unity's Vector2 == treats nearly equal vectors as
    /// equal.
    /// </summary>
    public static bool CompareList(List<Vector2> listA, List<Vector2> listB)
    {
        bool result = false;

        for (int i = 0; i < listA.Count; i++)
        {
            for (int j = 0; j < listB.Count; j++)
            {
                if (listA[i] == listB[j])
                {
                    result = true;
                    return result;
                }
            }
        }
        return result;
    }


    /*
     * @change:
     * now its using normal distribution random generator.
     * look in normaldistribution for more information.
     * 
     * */
    public static int NormalDistribution(int min, int max)
    {
        // quick check if values are equal
        if (min == max) return max;

        // Bounds one apart return min. Otherwise the range is scaled by ten, drawn from the
        // generator and integer-divided back: for min 2 and max 5 the generator works on 20 to 50,
        // and a draw of 37 returns 3.
        if (min + 1 != max)
        {
            NormalRandomGenerator generator = new NormalRandomGenerator(min * 10, max * 10);
            return (generator.Next() / 10);
        }
        else
            return min;
    }

    public static float GetNearestDistance(Vector2[] distance, Vector2[] arrayOfDistance)
    {
        // Starting at float.MaxValue lets the first pair replace it; if either array is empty,
        // that value is returned unchanged.
        float nearestDistance = float.MaxValue;

        for (int i = 0; i < arrayOfDistance.Length; i++)
        {
            for (int j = 0; j < distance.Length; j++)
            {
                if (Vector2.Distance(distance[j], arrayOfDistance[i]) < nearestDistance)
                    nearestDistance = Vector2.Distance(distance[j], arrayOfDistance[i]);
            }
        }
        return nearestDistance;
    }

    public static Vector3 TranslateVector(Vector2 vector)
    {
        // The 0.1 nudge moves exact halves off the tie before rounding to even: grid (2.5, 1.5)
        // becomes -2.6 and 1.6, giving world (-3, 0, 2) rather than (-2, 0, 2).
        Vector3 result = new Vector3(Mathf.RoundToInt(-vector.x - 0.1f), 0, Mathf.RoundToInt(vector.y + 0.1f));
        return result;
    }

    public static Vector2 TranslateVector(GameObject gameobject)
    {
        // Unlike the other world-to-grid overloads, this one keeps fractions and applies no
        // rounding or truncation.
        Vector2 vector = new Vector2(-gameobject.transform.position.x, gameobject.transform.position.z);
        return vector;
    }
    public static SimpleVector3 TranslateSimpleVector(Vector3 vector)
    {
        SimpleVector3 result = new SimpleVector3(vector.x, vector.y, vector.z);
        return result;
    }

    public static Vector3 TranslateSimpleVector(SimpleVector3 simpleVector)
    {
        Vector3 result = new Vector3(simpleVector.x, simpleVector.y, simpleVector.z);
        return result;
    }

    public static Vector2[,] TranslateSimpleVectorArray(SimpleVector2[,] simpleVector)
    {
        Vector2[,] result = new Vector2[simpleVector.GetLength(0), simpleVector.GetLength(1)];
        for (int i = 0; i < simpleVector.GetLength(0); i++)
        {
            for (int j = 0; j < simpleVector.GetLength(1); j++)
            {
                result[i, j] = new Vector2(simpleVector[i, j].x, simpleVector[i, j].y);
            }
        }
        return result;
    }

    public static Vector3[] TranslateSimpleVectorArray(SimpleVector3[] simpleVector)
    {
        Vector3[] result = new Vector3[simpleVector.Length];
        for (int i = 0; i < simpleVector.GetLength(0); i++)
        {
            result[i] = new Vector3(simpleVector[i].x, simpleVector[i].y, simpleVector[i].z);
        }
        return result;
    }

    public static SimpleVector3[] TranslateSimpleVectorArray(Vector3[] simpleVector)
    {
        SimpleVector3[] result = new SimpleVector3[simpleVector.Length];
        for (int i = 0; i < simpleVector.GetLength(0); i++)
        {
            result[i] = new SimpleVector3(simpleVector[i].x, simpleVector[i].y, simpleVector[i].z);
        }
        return result;
    }


    /// <summary>
    /// Picks one cell of a 7 by 7 texture atlas for a 1-based index, counting left to right and
    /// then top to bottom. imageIndex is returned equal to index.
    /// </summary>
    public static Vector2[] SetTextureOffset(int index, out int imageIndex)
    {
        int size = 7;
        float step = 1f / size;

        imageIndex = index;

        // Index 8 gives u 2 and v 1, so the cell spans 0 to 1/7 horizontally and 5/7 to 6/7
        // vertically. A remainder of zero means the last column of the previous row, so index 7 is
        // the top-right cell.
        int u = 1 + imageIndex / size;
        int v = imageIndex - (u - 1) * size;

        if (v == 0)
        {
            u--;
            v = size;
        }

        // offsetV holds the cell's left edge and offsetU its bottom edge; bonusU and bonusV add
        // one step to reach the right and top edges.
        float offsetV = step * v - step;
        float offsetU = 1f - step * u;

        float bonusU = offsetV + step;
        float bonusV = offsetU + step;

        // The corners are stored as bottom-left, top-right, bottom-right and top-left, in that
        // order.
        Vector2[] vectors = new Vector2[4];
        //Change default UV of mesh
        vectors[0] = new Vector2(offsetV, offsetU);
        vectors[1] = new Vector2(bonusU, bonusV);
        vectors[2] = new Vector2(bonusU, offsetU);
        vectors[3] = new Vector2(offsetV, bonusV);
        return vectors;
    }
    public static Vector2 RoundVector(Vector2 vector)
    {
        // Halves go to the even integer, so (2.5, -1.5) becomes (2, -2).
        int x = Mathf.RoundToInt(vector.x);
        int y = Mathf.RoundToInt(vector.y);

        return new Vector2(x, y);
    }

    public static Vector2 GetNearestPoint(Vector2 start, Vector2[] array)
    {
        // Only points nearer than 666 and not equal to start can be chosen. If none qualifies,
        // index stays 0 and array[0] is returned even when it equals start; an empty array throws.
        float minDistance = 666;
        int index = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (Vector2.Distance(start, array[i]) < minDistance && start != array[i])
            {
                minDistance = Vector2.Distance(start, array[i]);
                index = i;
            }
        }
        return array[index];
    }

    public static Vector3 GetDirection(Vector3 start, Vector3 end)
    {
        // Dividing by the length gives a unit vector; equal start and end give zero length and NaN
        // components. The overloads below work the same way.
        Vector3 directionV3 = end - start;
        float distanceV3 = directionV3.magnitude;
        Vector3 NormalizaeDirectionV3 = directionV3 / distanceV3;
        return NormalizaeDirectionV3;
    }

    public static Vector2 GetDirection(Vector2 start, Vector2 end)
    {
        Vector2 directionV2 = end - start;
        float distanceV2 = directionV2.magnitude;
        Vector2 NormalizaeDirectionV2 = directionV2 / distanceV2;
        return NormalizaeDirectionV2;
    }

    public static Vector3 GetDirection(BaseEntity start, BaseEntity end)
    {
        Vector3 directionB = end.gameObject.transform.position - start.gameObject.transform.position;
        float distanceB = directionB.magnitude;
        Vector3 NormalizeDirectionB = directionB / distanceB;
        return NormalizeDirectionB;
    }

    public static Vector3[] GetNearestPoints(Vector2[] source, Vector2[] target)
    {

        // nearestPoints[0] comes from source and [1] from target. The pair is returned as world
        // positions through the Vector2[] overload; with an empty input both stay (0, 0).
        Vector2[] nearestPoints = new Vector2[2];
        float nearestDistance = float.MaxValue;

        for (int i = 0; i < source.Length; i++)
        {
            for (int j = 0; j < target.Length; j++)
            {
                if (Vector2.Distance(source[i], target[j]) < nearestDistance)
                {
                    nearestDistance = Vector2.Distance(source[i], target[j]);
                    nearestPoints[0] = source[i];
                    nearestPoints[1] = target[j];
                }
            }
        }
        return TranslateVector(nearestPoints);
    }

    public static Direction GetDirectionEnum(BaseEntity start, BaseEntity end)
    {
        Vector3 directionB = end.gameObject.transform.position - start.gameObject.transform.position;
        float distanceB = directionB.magnitude;

        Vector3 NormalizeDirectionB = directionB / distanceB;

        // Exact comparison with 1 or -1 matches only when the entities differ along a single world
        // axis, so diagonal offsets or any height difference give Direction.wrong. In this
        // overload +x is right and +z is top.
        if (NormalizeDirectionB.x == 1)
            return Direction.right;
        else if (NormalizeDirectionB.x == -1)
            return Direction.left;
        else if (NormalizeDirectionB.z == 1)
            return Direction.top;
        else if (NormalizeDirectionB.z == -1)
            return Direction.bot;

        return Direction.wrong;
    }

    public static Direction GetDirectionEnum(Vector3 start, Vector3 end, int gridSize = 1)
    {
        // Height is zeroed so only the horizontal offset counts.
        start.y = 0;
        end.y = 0;

        Vector3 directionV3 = end - start;
        float distanceV3 = directionV3.magnitude;

        Vector3 NormalizeDirectionV3 = directionV3 / distanceV3;

        // Below gridSize 2 only exact axis-aligned offsets match, mapping -z to left, +z to right,
        // -x to top and +x to bot, unlike the BaseEntity overload. Larger grids compare
        // coordinates, z before x, so start (0, 0, 0) and end (1, 0, 2) give right. Equal points
        // reach Direction.wrong in both branches.
        if (gridSize < 2)
        {
            if (NormalizeDirectionV3.z == -1)
                return Direction.left;
            else if (NormalizeDirectionV3.z == 1)
                return Direction.right;
            else if (NormalizeDirectionV3.x == -1)
                return Direction.top;
            else if (NormalizeDirectionV3.x == 1)
                return Direction.bot;
        }
        else
        {
            if (start.z < end.z)
                return Direction.right;
            else if (start.z > end.z)
                return Direction.left;
            else if (start.x < end.x)
                return Direction.top;
            else if (start.x > end.x)
                return Direction.bot;
        }

        return Direction.wrong;

    }

    public static T RemoveReference<T>(object[] obj)
    {
        // Array.Clone makes a shallow copy of obj, and the cast throws unless T fits the array's
        // runtime type, such as object[].
        return (T)obj.Clone();
    }
}
