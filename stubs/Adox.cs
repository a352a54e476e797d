// Stand-in for Interop.ADOX's CatalogClass and ICatalog (the interop assembly is not served by the
// registry). Create hands the connection string to the ADOX.Catalog COM class of the machine, which
// makes the new, empty Access database; where ADOX is not installed it throws, as the real one does.
using System;
using System.Reflection;

public interface ICatalog
{
    object Create(string ConnectString);
}

public class CatalogClass : ICatalog
{
    public object Create(string ConnectString)
    {
        Type catalogType = Type.GetTypeFromProgID("ADOX.Catalog", true);
        object catalog = Activator.CreateInstance(catalogType);
        return catalogType.InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { ConnectString });
    }
}
