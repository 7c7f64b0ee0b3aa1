/*
 * Catalogs NodeA's root RT process under a name in its own directory, then checks that lookup,
 * type, location and import all lead back to that same handle. Finally it uncatalogs the name and
 * expects a 20 ms lookup to fail with E_TIME.
 */
using Xunit;

public class DirectoryTests
{
    [Fact]
    public void CatalogLookUpImportAndUncatalog()
    {
        int node = INtime.ntxGetLocationByName("NodeA");
        int root = INtime.ntxGetRootRtProcess(node);
        INtime.ntxCatalogNtxHandle(root, root, "DirectoryTests.Root");

        int found = INtime.ntxLookupNtxhandle(root, "DirectoryTests.Root", INtime.NTX_NO_WAIT);
        Assert.Equal(root, found);
        Assert.Equal(INtime.NTX_TYPE_RT_PROCESS, INtime.ntxGetType(found));
        Assert.Equal(node, INtime.ntxGetLocationOfRtObject(found));
        Assert.Equal(root, INtime.ntxImportRtHandle((short)found, root));

        INtime.ntxUncatalogNtxHandle(root, root, "DirectoryTests.Root");
        INtimeException e = Assert.Throws<INtimeException>(() => INtime.ntxLookupNtxhandle(root, "DirectoryTests.Root", 20));
        Assert.Equal(INtime.E_TIME, e.status);
    }
}
