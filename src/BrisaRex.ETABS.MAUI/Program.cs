/*
 * Serves the ETABS exporter's Razor pages as an ASP.NET Core app with interactive server
 * rendering, and shares one EtabsConfigService across every request and circuit.
 */
using BrisaRex.ETABS.MAUI.Components;
using BrisaRex.ETABS.MAUI.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSingleton<EtabsConfigService>();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
