// Stand-in for the ZenvirixCrossPromo namespace (the maker's cross-promotion library). The scripts only
// name it in a `using`; an empty namespace leaves nothing in the assembly's metadata, so this
// placeholder type keeps the namespace visible to other assemblies.
namespace ZenvirixCrossPromo
{
    internal static class CrossPromo { }
}
