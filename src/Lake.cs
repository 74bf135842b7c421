using UnityEngine;

[CreateAssetMenu(fileName = "New Lake", menuName = "Create/New Lake", order = 3)]
public class Lake : ScriptableObject {
    public int level; // difficulty
    public int rockPadding; // the spawn chance of rocks to spawn within your transformable lake
    public int removableSlots; // the number of tiles that you can destroy to spawn in an ocean
    public int extraSlots; // the number of waters to create your starting lake with
    public int goldSlots; // the number of Golden Tiles in the lake
    public bool randomMiddle;
}
