/*
 * Holds the lake assets and returns the one with a given level. If several share a level, the last
 * one wins; if none matches, it returns null.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Lake Config", menuName = "Create/NewLakeConfig", order = 2)]
public class LakeConfig : ScriptableObject {
    public List<Lake> lakes;

    public Lake GetLakeConfig(int level) {
        Lake lakeConfig = null;
        foreach (Lake lake in lakes) {
            if (lake.level == level) {
                lakeConfig = lake;
            }
        }
        return lakeConfig;
    }
}
