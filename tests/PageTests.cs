using System.Configuration;
using Xunit;
public class PageTests
{
    [Fact]
    public void Config() { Assert.Equal("Ixlelin", ConfigurationManager.AppSettings["DbName"]); }
}
