namespace Torvibex
{
    public enum BTParallelPolicy
    {
        RequireAll,   // 所有子节点都通过
        RequireOne    // 有一个通过 即可
    }
}
