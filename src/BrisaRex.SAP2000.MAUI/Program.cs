/*
 * Serves the SAP2000 exporter's Razor pages as an ASP.NET Core app with interactive server
 * rendering, and shares one SAP2000ConfigService across every request and circuit.
 */
using BrisaRex.SAP2000.MAUI.Components;
using BrisaRex.SAP2000.MAUI.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSingleton<SAP2000ConfigService>();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
