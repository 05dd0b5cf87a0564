/*
 * Configures and starts the web application: it sets up logging, key storage, the dependency
 * injection container and the HTTP request pipeline, then blocks serving requests. One connection
 * factory and the help components are shared for the app's lifetime, while every repository and
 * service gets a fresh instance per request. Middleware runs in registration order, so error
 * handling and HTTPS redirection wrap everything after them, and routing must precede
 * authorization and endpoint mapping.
 */
using Microsoft.AspNetCore.DataProtection;
using PlotLine.Data;
using PlotLine.Services;

namespace PlotLine;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        // Removes the host's default log providers, so only the console and debug providers added
        // next receive output.
        builder.Logging.ClearProviders();
        builder.Logging.AddConsole();
        builder.Logging.AddDebug();

        builder.Services.AddControllersWithViews();
        // Keys go to App_Data/DataProtectionKeys under the content root, so cookies and
        // antiforgery tokens protected before a restart can still be read after it; the process
        // needs write access to that folder.
        builder.Services.AddDataProtection()
            .PersistKeysToFileSystem(new DirectoryInfo(Path.Combine(builder.Environment.ContentRootPath, "App_Data", "DataProtectionKeys")));

        // A singleton is created once and shared by all requests; anything it takes in its
        // constructor must not be scoped.
        builder.Services.AddSingleton<ISqlConnectionFactory, SqlConnectionFactory>();
        // Scoped means one instance per HTTP request, shared by every service resolved within that
        // same request.
        builder.Services.AddScoped<IProjectRepository, ProjectRepository>();
        builder.Services.AddScoped<IBookRepository, BookRepository>();
        builder.Services.AddScoped<IChapterRepository, ChapterRepository>();
        builder.Services.AddScoped<ISceneRepository, SceneRepository>();
        builder.Services.AddScoped<ILookupRepository, LookupRepository>();
        builder.Services.AddScoped<ITimelineRepository, TimelineRepository>();
        builder.Services.AddScoped<ITimelinePresetRepository, TimelinePresetRepository>();
        builder.Services.AddScoped<ITimelineSettingsRepository, TimelineSettingsRepository>();
        builder.Services.AddScoped<ISceneMetricTypeRepository, SceneMetricTypeRepository>();
        builder.Services.AddScoped<IPlotRepository, PlotRepository>();
        builder.Services.AddScoped<IAssetRepository, AssetRepository>();
        builder.Services.AddScoped<ICharacterRepository, CharacterRepository>();
        builder.Services.AddScoped<ILocationRepository, LocationRepository>();
        builder.Services.AddScoped<IWarningRepository, WarningRepository>();
        builder.Services.AddScoped<ISceneDependencyRepository, SceneDependencyRepository>();
        builder.Services.AddScoped<IAnalyticsRepository, AnalyticsRepository>();
        builder.Services.AddScoped<IStoryBibleRepository, StoryBibleRepository>();
        builder.Services.AddScoped<IWriterWorkspaceRepository, WriterWorkspaceRepository>();
        builder.Services.AddScoped<IExportRepository, ExportRepository>();
        builder.Services.AddScoped<IDynamicsRepository, DynamicsRepository>();
        builder.Services.AddScoped<IScenarioRepository, ScenarioRepository>();
        builder.Services.AddScoped<IArchiveRepository, ArchiveRepository>();
        builder.Services.AddScoped<IAcceptanceRepository, AcceptanceRepository>();
        builder.Services.AddScoped<IImportRepository, ImportRepository>();
        builder.Services.AddScoped<IProjectService, ProjectService>();
        builder.Services.AddScoped<IBookService, BookService>();
        builder.Services.AddScoped<IChapterService, ChapterService>();
        builder.Services.AddScoped<ISceneService, SceneService>();
        builder.Services.AddScoped<ITimelineService, TimelineService>();
        builder.Services.AddScoped<ISceneMetricTypeService, SceneMetricTypeService>();
        builder.Services.AddScoped<IPlotService, PlotService>();
        builder.Services.AddScoped<IAssetService, AssetService>();
        builder.Services.AddScoped<ICharacterService, CharacterService>();
        builder.Services.AddScoped<ILocationService, LocationService>();
        builder.Services.AddScoped<IContinuityValidationService, ContinuityValidationService>();
        builder.Services.AddScoped<IAnalyticsService, AnalyticsService>();
        builder.Services.AddScoped<IStoryBibleService, StoryBibleService>();
        builder.Services.AddScoped<IRelationshipMapService, RelationshipMapService>();
        builder.Services.AddScoped<IWriterWorkspaceService, WriterWorkspaceService>();
        builder.Services.AddScoped<IExportService, ExportService>();
        builder.Services.AddScoped<IDynamicsService, DynamicsService>();
        builder.Services.AddScoped<IScenarioService, ScenarioService>();
        builder.Services.AddScoped<IArchiveService, ArchiveService>();
        builder.Services.AddScoped<IAcceptanceService, AcceptanceService>();
        builder.Services.AddScoped<IImportService, ImportService>();
        // Help content and its renderer live for the whole app, unlike the per-request services
        // above.
        builder.Services.AddSingleton<IHelpService, HelpService>();
        builder.Services.AddSingleton<IHelpMarkdownRenderer, HelpMarkdownRenderer>();

        var app = builder.Build();

        // In development the framework shows its developer exception page instead, and no HSTS
        // header is sent.
        if (!app.Environment.IsDevelopment())
        {
            app.UseExceptionHandler("/Home/Error");
            // HSTS tells browsers to use only HTTPS for this host on later visits.
            app.UseHsts();
        }

        app.UseHttpsRedirection();
        // Files attached to scenes are sent as downloads, so markup or script in one never runs
        // as a page of this site.
        app.UseStaticFiles(new StaticFileOptions
        {
            OnPrepareResponse = context =>
            {
                // StartsWithSegments matches "/uploads" and "/uploads/a.pdf" but not "/uploadsX",
                // ignoring case.
                if (context.Context.Request.Path.StartsWithSegments("/uploads"))
                {
                    context.Context.Response.Headers.ContentDisposition = "attachment";
                }
            }
        });

        // Routing must run before authorization so the selected endpoint's policies are known.
        app.UseRouting();

        app.UseAuthorization();

        // MapStaticAssets serves files from the build's asset manifest; files outside it are still
        // served by UseStaticFiles above, which is where the uploads header applies.
        app.MapStaticAssets();
        // With the defaults, "/" runs Projects/Index, and "/Books/Details/5" runs action Details
        // on controller Books with id 5.
        app.MapControllerRoute(
                name: "default",
                pattern: "{controller=Projects}/{action=Index}/{id?}")
            .WithStaticAssets();

        app.Run();
    }
}
