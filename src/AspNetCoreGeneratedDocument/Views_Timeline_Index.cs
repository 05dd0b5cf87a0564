/*
 * Builds the timeline body in one pass, in page order: header partial, links to the warnings and
 * the current focus, the book switcher, the filter form, the grid, the metric data, the hidden
 * drop forms, the selected scene panel and the script. Each piece run through a nested state
 * machine gets the shared aaa instance, pieces. Its hmk points back at this page, so the nested
 * code writes into the same output. Its timelineMetricShapePayload is the one value handed over
 * through it. Small Write helpers keep the markup of attributes, options, selects, checkboxes and
 * drop forms the same everywhere.
 */
#pragma warning disable 1591, 8981
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Timeline_Index), @"mvc.1.0.view", @"/Views/Timeline/Index.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Runtime.CompilerServices;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::PlotLine.ViewModels;

    #nullable disable
    /// <summary>
    /// The rest of the compiled timeline page. ExecuteAsync defines only the Filters and Panels
    /// sections, so the page body is defined here as a third section, TimelineBody, when Panels is
    /// defined; the layout renders all three. The body joins the page's own pieces: the filter
    /// form's "All books" and "Start" options (bpw, bpy, bpz), the template scope's option
    /// templates, texts and IsSelected, the location-relationship form (bps), the scene-move form
    /// (bpt), the metric-shape data (bpu) and the grid partial (bpv).
    /// </summary>
    internal sealed partial class Views_Timeline_Index
    {
        /// <summary>
        /// An empty value attribute in double quotes, shared by every render.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_13 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class value is an HtmlString, so it is written as it stands and not encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_24 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("form-select form-select-sm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Its Value, LocationID, is also the field name the Location filter posts under.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_33 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "LocationID", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_56 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "RoleInSceneTypeID", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_57 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "PresenceTypeID", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_70 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "LocationRelationshipTypeID", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Names the _TimelineGrid partial.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_93 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_TimelineGrid", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and reused afterward. It is bound to this page's writing scopes, so
        /// tag helper content is buffered there.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.SelectTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;

        private sealed partial class TemplateScope
        {
            /// <summary>
            /// The page the templates write into, fixed when the scope is built.
            /// </summary>
            private readonly Views_Timeline_Index hmk;

            internal TemplateScope(Views_Timeline_Index hmk) => this.hmk = hmk;
        }

        private sealed partial class aaa
        {
            /// <summary>
            /// hmk is the page every nested machine writes into; it is set when pieces is created
            /// at the top of RenderTimelineBodyAsync.
            /// </summary>
            internal Views_Timeline_Index hmk;
            internal Func<Task> hml;
            internal Func<Task> hmn;
            internal Func<Task> hmp;
            /// <summary>
            /// Set after the grid and before bpu starts. As assigned, it holds a deferred LINQ
            /// query rather than a list.
            /// </summary>
            internal object timelineMetricShapePayload;

            internal sealed partial class bps
            {
                /// <summary>
                /// rtx starts at -1 and rtz is the shared pieces, both set where bps is created.
                /// rty is the builder whose Task the caller awaits.
                /// </summary>
                internal int rtx;
                internal AsyncTaskMethodBuilder rty;
                internal aaa rtz;
                internal TaskAwaiter rua;
            }

            // bqa renders nothing: it completes as soon as it starts.
            internal sealed partial class bqa
            {
                /// <summary>
                /// Sets the state to -2 and completes the task at once, so Start returns with bqa
                /// already finished.
                /// </summary>
                void IAsyncStateMachine.MoveNext()
                {
                    rvb = -2;
                    rvc.SetResult();
                }

                /// <summary>
                /// Nothing to store here: bqa is a class, so it is already held by reference.
                /// </summary>
                [global::System.Diagnostics.DebuggerHidden]
                void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                {
                }
            }
        }

        /// <summary>
        /// The "Start" option that opens a range.
        /// </summary>
        private static async Task StartOptionAsync(aaa pieces)
        {
            // A fresh bpz is made per call, with pieces, state -1 and a new builder. Start runs it
            // on this thread up to its first pending await, and the following await waits for the
            // rest. The option is therefore fully written before the caller writes the next
            // options. The chapter and scene selects each call this without sharing state.
            var bpz = new aaa.bpz { ruz = pieces, rux = -1, ruy = AsyncTaskMethodBuilder.Create() };
            bpz.ruy.Start(ref bpz);
            await bpz.ruy.Task;
        }

        /// <summary>
        /// Every section defined by ExecuteAsync passes through here and is registered as usual.
        /// Only the Panels definition adds TimelineBody and sets the title, so a page that never
        /// defines Panels gets neither. Because this happens during ExecuteAsync, the title is in
        /// ViewData before the layout reads it.
        /// </summary>
        public override void DefineSection(string name, global::Microsoft.AspNetCore.Mvc.Razor.RenderAsyncDelegate section)
        {
            base.DefineSection(name, section);
            if (name == "Panels")
            {
                ViewData["Title"] = "Timeline - " + Model.Project.ProjectName;
                base.DefineSection("TimelineBody", RenderTimelineBodyAsync);
            }
        }

        /// <summary>
        /// Runs when the layout renders TimelineBody, after ExecuteAsync, so Model and the injected
        /// helpers are all set. templates and pieces are made once here and shared by every step
        /// below.
        /// </summary>
        private async Task RenderTimelineBodyAsync()
        {
            var templates = new TemplateScope(this);
            var pieces = new aaa { hmk = this };
            var filter = Model.Filter;
            // The header partial gets the whole model, and its output is written as HTML.
            Write(await Html.PartialAsync("_TimelineHeader", Model));

            // Review warnings, the focus and the selected scene, in the page's own words.
            WriteLiteral("<p class=\"timeline-links\"><a");
            // Links to the Warnings controller's Index for this project.
            WriteHref(Url.Action("Index", "Warnings", new { projectId = Model.Project.ProjectID }));
            WriteLiteral(">");
            await templates.__Core___Tagging_Templates_Tag_Template_2();
            WriteLiteral("</a></p>\n");
            // The focus line appears only when a FocusID came in. An unknown or missing FocusType
            // falls to Template_11 here and to the scene options in FocusName.
            if (filter.FocusID.HasValue)
            {
                WriteLiteral("<p class=\"timeline-focus\">Focus: ");
                await (filter.FocusType switch
                {
                    "Character" => templates.__Core___Tagging_Templates_Tag_Template_6(),
                    "StoryAsset" => templates.__Core___Tagging_Templates_Tag_Template_7(),
                    "PlotLine" => templates.__Core___Tagging_Templates_Tag_Template_8(),
                    "PlotThread" => templates.__Core___Tagging_Templates_Tag_Template_9(),
                    "Location" => templates.__Core___Tagging_Templates_Tag_Template_10(),
                    _ => templates.__Core___Tagging_Templates_Tag_Template_11()
                });
                WriteLiteral(" ");
                // Shows the option text for the focus, or the bare ID when no option matches.
                Write(FocusName(filter.FocusType, filter.FocusID.Value));
                WriteLiteral(" <a");
                // The link back drops the focus and the filters but keeps the book and the
                // selected scene.
                WriteHref(Url.Action("Index", new { projectId = Model.Project.ProjectID, bookId = Model.SelectedBookID, selectedSceneId = Model.SelectedSceneID }));
                WriteLiteral(">");
                await templates.__Core___Tagging_Templates_Tag_Template_1();
                WriteLiteral("</a></p>\n");
            }

            // The book switcher starts the timeline afresh for one book, or all of them.
            WriteLiteral("<form method=\"get\" class=\"timeline-books\"");
            // Url.Action with only an action name targets Index on the current controller.
            WriteHrefAttribute("action", Url.Action("Index"));
            WriteLiteral(">\n<input type=\"hidden\" name=\"ProjectID\"");
            WriteValue(Model.Project.ProjectID);
            WriteLiteral(" />\n<label>Book <select name=\"BookID\">");
            // bpw is started and awaited in full before the book options, so whatever it writes
            // comes first in the select.
            var bpw = new aaa.bpw { ruo = pieces, rul = -1, rum = AsyncTaskMethodBuilder.Create() };
            bpw.rum.Start(ref bpw);
            await bpw.rum.Task;
            // The switcher marks SelectedBookID, while the filter form's book select marks
            // filter.BookID; the two can differ.
            WriteOptions(Model.BookOptions, Model.SelectedBookID);
            WriteLiteral("</select></label> <button type=\"submit\">Show</button>\n</form>\n");

            // The filters, posted as the query string that Index binds.
            WriteLiteral("<form method=\"get\" class=\"timeline-filters\"");
            WriteHrefAttribute("action", Url.Action("Index"));
            WriteLiteral(">\n<input type=\"hidden\" name=\"ProjectID\"");
            // These hidden fields post the project, the selected scene and the focus along with
            // the filters, so applying filters keeps them.
            WriteValue(Model.Project.ProjectID);
            WriteLiteral(" />\n<input type=\"hidden\" name=\"SelectedSceneID\"");
            WriteValue(Model.SelectedSceneID);
            WriteLiteral(" />\n<input type=\"hidden\" name=\"FocusType\"");
            WriteValue(filter.FocusType);
            WriteLiteral(" />\n<input type=\"hidden\" name=\"FocusID\"");
            WriteValue(filter.FocusID);
            WriteLiteral(" />\n<label>Book <select name=\"BookID\">");
            var bpy = new aaa.bpy { ruv = pieces, rut = -1, ruu = AsyncTaskMethodBuilder.Create() };
            bpy.ruu.Start(ref bpy);
            await bpy.ruu.Task;
            WriteOptions(Model.BookOptions, filter.BookID);
            WriteLiteral("</select></label>\n<label>Chapters from <select name=\"ChapterFromID\">");
            await StartOptionAsync(pieces);
            WriteOptions(Model.ChapterOptions, filter.ChapterFromID);
            // End has an empty value, so leaving it chosen posts an empty ChapterToID.
            WriteLiteral("</select></label>\n<label>to <select name=\"ChapterToID\"><option value=\"\">End</option>");
            WriteOptions(Model.ChapterOptions, filter.ChapterToID);
            WriteLiteral("</select></label>\n<label>Scenes from <select name=\"SceneFromID\">");
            await StartOptionAsync(pieces);
            WriteOptions(Model.SceneOptions, filter.SceneFromID);
            WriteLiteral("</select></label>\n<label>to <select name=\"SceneToID\"><option value=\"\">End</option>");
            WriteOptions(Model.SceneOptions, filter.SceneToID);
            WriteLiteral("</select></label>\n");
            // Each select starts with an Any option whose value is empty; the given name is the
            // key that gets posted.
            WriteFilterSelect("Plot line", "PlotLineID", Model.PlotLineOptions, filter.PlotLineID);
            WriteFilterSelect("Plot thread", "PlotThreadID", Model.PlotThreadOptions, filter.PlotThreadID);
            WriteFilterSelect("Story asset", "StoryAssetID", Model.StoryAssetOptions, filter.StoryAssetID);
            WriteFilterSelect("Character", "CharacterID", Model.CharacterOptions, filter.CharacterID);
            // The name is read from __tagHelperAttribute_33's Value, LocationID.
            WriteFilterSelect("Location", (string)__tagHelperAttribute_33.Value, Model.LocationOptions, filter.LocationID);
            WriteFilterSelect("Warning severity", "WarningSeverityID", Model.WarningSeverityOptions, filter.WarningSeverityID);
            WriteFilterSelect("Warning type", "WarningTypeID", Model.WarningTypeOptions, filter.WarningTypeID);
            WriteFilterSelect("Revision status", "RevisionStatusID", Model.RevisionStatusOptions, filter.RevisionStatusID);
            WriteFilterSelect("Purpose", "ScenePurposeTypeID", Model.ScenePurposeOptions, filter.ScenePurposeTypeID);
            // POV character reuses the character options under its own key.
            WriteFilterSelect("POV character", "POVCharacterID", Model.CharacterOptions, filter.POVCharacterID);
            // A ticked checkbox posts true; an unticked one sends nothing for its name.
            WriteCheckbox("Warnings only", "ShowWarningsOnly", filter.ShowWarningsOnly);
            WriteCheckbox("Include dismissed", "IncludeDismissedWarnings", filter.IncludeDismissedWarnings);
            WriteCheckbox("Include intentional", "IncludeIntentionalWarnings", filter.IncludeIntentionalWarnings);
            WriteLiteral("<button type=\"submit\">Apply filters</button> <a");
            // This link keeps only the project and the selected book.
            WriteHref(Url.Action("Index", new { projectId = Model.Project.ProjectID, bookId = Model.SelectedBookID }));
            WriteLiteral(">");
            await templates.__Core___Tagging_Templates_Tag_Template_12();
            WriteLiteral("</a>\n</form>\n");

            // The grid, then the metric shape's data for the chosen metrics.
            var bpv = new aaa.bpv { ruj = pieces, ruh = -1, rui = AsyncTaskMethodBuilder.Create() };
            bpv.rui.Start(ref bpv);
            await bpv.rui.Task;
            // One entry per metric type, each with a point for every scene in book, chapter and
            // scene order. A point's Value comes from the first matching MetricPoint, or is null
            // where the scene has none. For example, 2 metrics and 3 scenes give 2 entries of 3
            // points each. The query is deferred, so it runs only when enumerated, and each point
            // searches MetricPoints from the start.
            pieces.timelineMetricShapePayload = Model.MetricTypes.Select(metric => new
            {
                metric.MetricTypeID,
                metric.MetricName,
                metric.MinValue,
                metric.MaxValue,
                Points = Model.Books.SelectMany(x => x.Chapters).SelectMany(x => x.Scenes)
                    .Select(scene => new { scene.SceneID, Model.MetricPoints.FirstOrDefault(x => x.SceneID == scene.SceneID && x.MetricTypeID == metric.MetricTypeID)?.Value })
            });
            // A JSON script element with a fixed id; browsers do not run it as code.
            WriteLiteral("<script type=\"application/json\" id=\"timeline-metric-shape\">");
            var bpu = new aaa.bpu { rug = pieces, rue = -1, ruf = AsyncTaskMethodBuilder.Create() };
            bpu.ruf.Start(ref bpu);
            await bpu.ruf.Task;
            WriteLiteral("</script>\n");

            // The forms that the drags fill in: each stays hidden until its drop.
            WriteDropFormStart("DropMoveScene", "scene-move");
            var bpt = new aaa.bpt { rud = pieces, rub = -1, ruc = AsyncTaskMethodBuilder.Create() };
            bpt.ruc.Start(ref bpt);
            await bpt.ruc.Task;
            WriteLiteral("</form>\n");
            WriteDropFormStart("DropLocationRelationship", "location");
            var bps = new aaa.bps { rtz = pieces, rtx = -1, rty = AsyncTaskMethodBuilder.Create() };
            bps.rty.Start(ref bps);
            await bps.rty.Task;
            WriteLiteral("</form>\n");
            WriteDropFormStart("DropAssetEvent", "asset-event");
            // SceneID and StoryAssetID are written without values. ReturnProjectID and
            // ReturnBookID carry the page's project and selected book.
            WriteLiteral("<input type=\"hidden\" name=\"SceneID\" />\n<input type=\"hidden\" name=\"StoryAssetID\" />\n<input type=\"hidden\" name=\"ReturnProjectID\"");
            WriteValue(Model.Project.ProjectID);
            WriteLiteral(" />\n<input type=\"hidden\" name=\"ReturnBookID\"");
            WriteValue(Model.SelectedBookID);
            WriteLiteral(" />\n<label>Event <select name=\"AssetEventTypeID\">");
            // No ID is selected, so the browser shows the first event type.
            WriteOptions(Model.AssetEventTypeOptions, null);
            WriteLiteral("</select></label>\n<label>New state <select name=\"ToStateID\">");
            // Option_3 is written ahead of the asset state options.
            await templates.__Core___Tagging_Templates_Option_3();
            WriteOptions(Model.AssetStateOptions, null);
            WriteLiteral("</select></label>\n<label>Title <input name=\"EventTitle\" /></label>\n<button type=\"submit\">Add asset event</button> <button type=\"button\" data-drag-cancel>Cancel</button>\n</form>\n");
            // The dependency form holds only hidden fields and has no submit button of its own.
            WriteDropFormStart("DropAssetDependency", "asset-dependency");
            WriteLiteral("<input type=\"hidden\" name=\"SourceAssetID\" />\n<input type=\"hidden\" name=\"TargetAssetID\" />\n<input type=\"hidden\" name=\"ReturnProjectID\"");
            WriteValue(Model.Project.ProjectID);
            WriteLiteral(" />\n<input type=\"hidden\" name=\"ReturnBookID\"");
            WriteValue(Model.SelectedBookID);
            WriteLiteral(" />\n</form>\n");

            // The selected scene, found as the template scope marks it, in the panel with the
            // scene editor's sections.
            var selected = Model.Books.SelectMany(x => x.Chapters).SelectMany(x => x.Scenes).FirstOrDefault(templates.IsSelected);
            if (selected is not null && Model.SelectedScene is not null)
            {
                WriteLiteral("<section class=\"timeline-selected-scene\" id=\"selected-scene\">\n<h2>Selected scene: ");
                Write(selected.SceneTitle);
                WriteLiteral("</h2>\n");
                // The panel partial gets Model.SelectedScene, not the whole timeline model.
                Write(await Html.PartialAsync("_TimelineScenePanel", Model.SelectedScene));
                WriteLiteral("</section>\n");
            }

            WriteLiteral("<script");
            // Url.Content turns the leading ~ into the application's base path.
            WriteHrefAttribute("src", Url.Content("~/js/timeline.js"));
            WriteLiteral("></script>\n");
        }

        /// <summary>
        /// Looks the ID up in the option list for its type by comparing strings. Example: FocusType
        /// Location, ID 7 and an option with Value 7 give that option's Text; with no such option
        /// the result is 7. Any type not listed uses the scene options.
        /// </summary>
        private string FocusName(string focusType, int focusId)
        {
            var options = focusType switch
            {
                "Character" => Model.CharacterOptions,
                "StoryAsset" => Model.StoryAssetOptions,
                "PlotLine" => Model.PlotLineOptions,
                "PlotThread" => Model.PlotThreadOptions,
                "Location" => Model.LocationOptions,
                _ => Model.SceneOptions
            };
            return options.FirstOrDefault(x => x.Value == focusId.ToString())?.Text ?? focusId.ToString();
        }

        private void WriteHref(string url) => WriteHrefAttribute("href", url);

        /// <summary>
        /// Writes name="url" with the URL HTML-encoded; the same helper serves href, action and
        /// src.
        /// </summary>
        private void WriteHrefAttribute(string name, string url)
        {
            BeginWriteAttribute(name, " " + name + "=\"", 0, "\"", 0, 1);
            WriteAttributeValue("", 0, url, 0, 0, false);
            EndWriteAttribute();
        }

        /// <summary>
        /// Writes a value attribute the same way, with the value encoded.
        /// </summary>
        private void WriteValue(object value)
        {
            BeginWriteAttribute("value", " value=\"", 0, "\"", 0, 1);
            WriteAttributeValue("", 0, value, 0, 0, false);
            EndWriteAttribute();
        }

        /// <summary>
        /// An option is selected when its Value string equals selectedId as text. For example,
        /// selectedId 5 marks the item with Value 5 but not one with 05. A null selectedId selects
        /// nothing unless an item's Value is also null.
        /// </summary>
        private void WriteOptions(IEnumerable<SelectListItem> items, int? selectedId)
        {
            foreach (var item in items)
            {
                WriteLiteral("<option");
                WriteValue(item.Value);
                WriteLiteral(item.Value == selectedId?.ToString() ? " selected>" : ">");
                Write(item.Text);
                WriteLiteral("</option>");
            }
        }

        /// <summary>
        /// Writes a labelled select whose first option, Any, has an empty value. The label and name
        /// are placed into the markup unchanged.
        /// </summary>
        private void WriteFilterSelect(string label, string name, IEnumerable<SelectListItem> items, int? selectedId)
        {
            WriteLiteral("<label>" + label + " <select name=\"" + name + "\"><option value=\"\">Any</option>");
            WriteOptions(items, selectedId);
            WriteLiteral("</select></label>\n");
        }

        /// <summary>
        /// value="true" is what a ticked box posts under its name.
        /// </summary>
        private void WriteCheckbox(string label, string name, bool isChecked)
        {
            WriteLiteral("<label><input type=\"checkbox\" name=\"" + name + "\" value=\"true\"" + (isChecked ? " checked" : "") + " /> " + label + "</label>\n");
        }

        /// <summary>
        /// Opens a hidden post form whose data-drop-form attribute carries kind and whose target is
        /// action on this controller, with an antiforgery token. The caller writes the fields and
        /// the closing tag.
        /// </summary>
        private void WriteDropFormStart(string action, string kind)
        {
            WriteLiteral("<form method=\"post\" hidden data-drop-form=\"" + kind + "\"");
            WriteHrefAttribute("action", Url.Action(action));
            WriteLiteral(">\n");
            Write(Html.AntiForgeryToken());
        }

        /// <summary>
        /// Each RazorInject property is set by the page activator before the page renders.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Typed to TimelineViewModel, the same type as Model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<TimelineViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591, 8981
