using CoreApi.Data;
using Microsoft.EntityFrameworkCore;

namespace ConsoleCore;

public class Program
{
    public static AppConfiguration AppConfiguration { get; set; } = new AppConfiguration();

    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        CarregaConfiguracao(builder.Configuration);
        builder.Build().Run(AppConfiguration.Endereco);
    }

    /// <summary>
    /// Loads the settings into AppConfiguration and applies the migrations, so that the local
    /// request store exists before any request is handled.
    /// </summary>
    public static void CarregaConfiguracao(IConfiguration configuration)
    {
        AppConfiguration = configuration.GetSection("AppConfiguration").Get<AppConfiguration>() ?? new AppConfiguration();
        using var context = new SQLiteDbContext();
        context.Database.Migrate();
    }
}
