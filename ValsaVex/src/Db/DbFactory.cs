/*
 * Creates LINQ to SQL data contexts from named connection strings in the application
 * configuration. A shared instance from Instance holds two names: the default one, initially
 * PSUsers, and the client one, initially client. Each overload checks that its name is set, looks
 * the string up in ConfigurationManager.ConnectionStrings and builds T by reflection with that
 * string as the only constructor argument. Changing either name on the shared instance affects
 * every later caller.
 */
using System.Configuration;
using System;
using System.Data.Linq;
using System.Web;

namespace ValsaVex.Db
{
  public class DbFactory
  {
    public const string DefaultDbConnectionName = "PSUsers";
    public const string DefaultClientDbConnectionName = "client";

    public struct SessionName
    {
      public const string DefaultConnectionName = "DefaultConnectionName";
      public const string ClientConnectionName = "PSCode";
    }

    protected string defaultConnectionName = DefaultDbConnectionName;
    protected string clientConnectionName = DefaultClientDbConnectionName;
    private static DbFactory singleton;

    public string DefaultConnectionName
    {
      get { return defaultConnectionName; }
      set { defaultConnectionName = value; }
    }

    public string ClientConnectionName
    {
      get { return clientConnectionName; }
      set { clientConnectionName = value; }
    }

    public static DbFactory Instance
    {
      get
      {
        // Created on first access; later calls get the same object.
        if (singleton == null)
          singleton = new DbFactory();
        return singleton;
      }
    }

    protected bool IsWebApp
    {
      get { return HttpRuntime.AppDomainAppId != null; }
    }

    public DataContext CreateDataContext()
    {
      return CreateDataContext<DataContext>();
    }

    public T CreateDataContext<T>()
    {
      if (string.IsNullOrEmpty(DefaultConnectionName))
      {
        throw new InvalidOperationException("Default connection name is not set");
      }

      return CreateDataContext<T>(DefaultConnectionName);
    }

    public DataContext CreateDataContext(string name)
    {
      return CreateDataContext<DataContext>(name);
    }

    public T CreateDataContext<T>(string name)
    {
      // A name missing from configuration makes the indexer return null, so reading
      // ConnectionString then throws.
      string connectionString = ConfigurationManager.ConnectionStrings[name].ConnectionString;
      // T needs a public constructor taking one string, such as CpContext's; for example,
      // CreateDataContext<CpContext>() passes the PSUsers connection string to it.
      return (T)Activator.CreateInstance(typeof(T), connectionString);
    }

    public DataContext CreateClientDataContext()
    {
      if (string.IsNullOrEmpty(ClientConnectionName))
      {
        throw new InvalidOperationException("Client connection name is not set");
      }

      return this.CreateDataContext<DataContext>(ClientConnectionName);
    }

    public T CreateClientDataContext<T>()
    {
      if (string.IsNullOrEmpty(ClientConnectionName))
      {
        throw new InvalidOperationException("Client connection name is not set");
      }

      return this.CreateDataContext<T>(ClientConnectionName);
    }
  }
}
