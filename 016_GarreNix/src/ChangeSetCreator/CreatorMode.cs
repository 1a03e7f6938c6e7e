/*
 * Lists the three modes a change set creator can be run in.
 */
namespace GarreNix.ChangeSetCreator
{
    public enum CreatorMode
    {
        ByComparisonNode,
        AtDifferenceOfNodes,
        Adaptive
    }
}
