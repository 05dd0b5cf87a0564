/*
 * Renders the two named sections, "Filters" and "Panels", that the timeline page supplies to its
 * layout. The Filters section writes hidden inputs that carry the current project, the book and
 * every filter value from the model, followed by a view-name box and a save button. The Panels
 * section writes hidden scene, character and return inputs, then three drop-downs built by
 * SelectTagHelper from option lists on the model. Each drop-down goes through the same steps: open
 * a tag-helper scope, create and attach the helper, set its attributes, run it, write its output,
 * and close the scope. All three drop-downs share the page-level execution context and the helper
 * field.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using PlotLine;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Razor;
using PlotLine.ViewModels;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Timeline/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed partial class Views_Timeline_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<TimelineViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// ExecuteAsync writes no page markup here; it only registers each section's delegate with
        /// DefineSection. The delegates are not awaited here and run when the layout renders those
        /// sections. That is why the CS1998 warning for async methods without await is turned off
        /// around this method.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Each hidden input is written with the same three calls. BeginWriteAttribute opens
            // the value attribute and declares one value. WriteAttributeValue supplies that value,
            // and its false last argument makes it HTML-encoded. EndWriteAttribute closes the
            // quote. The numeric arguments are only positions and lengths in the .cshtml source.
            DefineSection("Filters", async() => {
            // Bare ProjectID and BookID are posted alongside the Filter.-prefixed copies below, so
            // a handler can bind either form. BookID comes from Model.SelectedBookID, while
            // Filter.BookID comes from Model.Filter.BookID, so the two can differ.
            WriteLiteral("\n            <input type=\"hidden\" name=\"ProjectID\"");
            BeginWriteAttribute("value", " value=\"", 20078, "\"", 20110, 1);
// When the single value is null, Razor leaves the whole value attribute out. The input then posts
// an empty string rather than the word "null".
WriteAttributeValue("", 20086, Model.Project.ProjectID, 20086, 24, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"BookID\"");
            BeginWriteAttribute("value", " value=\"", 20161, "\"", 20190, 1);
WriteAttributeValue("", 20169, Model.SelectedBookID, 20169, 21, false);
            EndWriteAttribute();
            // VisibilityJson is always written as the literal {} here, not taken from the model.
            // The data-visibility-json attribute gives script a hook for finding it.
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"VisibilityJson\" value=\"{}\" data-visibility-json />\n            <input type=\"hidden\" name=\"Filter.ProjectID\"");
            BeginWriteAttribute("value", " value=\"", 20341, "\"", 20373, 1);
WriteAttributeValue("", 20349, Model.Project.ProjectID, 20349, 24, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.BookID\"");
            BeginWriteAttribute("value", " value=\"", 20431, "\"", 20459, 1);
WriteAttributeValue("", 20439, Model.Filter.BookID, 20439, 20, false);
            EndWriteAttribute();
            // From here on, every Filter.* field repeats the same block. A new filter field needs
            // its own input whose name literal matches the property path on the bound filter
            // object, or model binding will not fill it.
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.SelectedSceneID\"");
            BeginWriteAttribute("value", " value=\"", 20526, "\"", 20563, 1);
WriteAttributeValue("", 20534, Model.Filter.SelectedSceneID, 20534, 29, false);
            EndWriteAttribute();
            // The From/To pairs for chapters and scenes are posted as two separate IDs. Nothing
            // here checks that the from value comes before the to value.
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.ChapterFromID\"");
            BeginWriteAttribute("value", " value=\"", 20628, "\"", 20663, 1);
WriteAttributeValue("", 20636, Model.Filter.ChapterFromID, 20636, 27, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.ChapterToID\"");
            BeginWriteAttribute("value", " value=\"", 20726, "\"", 20759, 1);
WriteAttributeValue("", 20734, Model.Filter.ChapterToID, 20734, 25, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.SceneFromID\"");
            BeginWriteAttribute("value", " value=\"", 20822, "\"", 20855, 1);
WriteAttributeValue("", 20830, Model.Filter.SceneFromID, 20830, 25, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.SceneToID\"");
            BeginWriteAttribute("value", " value=\"", 20916, "\"", 20947, 1);
WriteAttributeValue("", 20924, Model.Filter.SceneToID, 20924, 23, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.PlotLineID\"");
            BeginWriteAttribute("value", " value=\"", 21009, "\"", 21041, 1);
WriteAttributeValue("", 21017, Model.Filter.PlotLineID, 21017, 24, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.PlotThreadID\"");
            BeginWriteAttribute("value", " value=\"", 21105, "\"", 21139, 1);
WriteAttributeValue("", 21113, Model.Filter.PlotThreadID, 21113, 26, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.StoryAssetID\"");
            BeginWriteAttribute("value", " value=\"", 21203, "\"", 21237, 1);
WriteAttributeValue("", 21211, Model.Filter.StoryAssetID, 21211, 26, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.CharacterID\"");
            BeginWriteAttribute("value", " value=\"", 21300, "\"", 21333, 1);
WriteAttributeValue("", 21308, Model.Filter.CharacterID, 21308, 25, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.LocationID\"");
            BeginWriteAttribute("value", " value=\"", 21395, "\"", 21427, 1);
WriteAttributeValue("", 21403, Model.Filter.LocationID, 21403, 24, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.WarningSeverityID\"");
            BeginWriteAttribute("value", " value=\"", 21496, "\"", 21535, 1);
WriteAttributeValue("", 21504, Model.Filter.WarningSeverityID, 21504, 31, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.WarningTypeID\"");
            BeginWriteAttribute("value", " value=\"", 21600, "\"", 21635, 1);
WriteAttributeValue("", 21608, Model.Filter.WarningTypeID, 21608, 27, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.RevisionStatusID\"");
            BeginWriteAttribute("value", " value=\"", 21703, "\"", 21741, 1);
WriteAttributeValue("", 21711, Model.Filter.RevisionStatusID, 21711, 30, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.ScenePurposeTypeID\"");
            BeginWriteAttribute("value", " value=\"", 21811, "\"", 21851, 1);
WriteAttributeValue("", 21819, Model.Filter.ScenePurposeTypeID, 21819, 32, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.POVCharacterID\"");
            BeginWriteAttribute("value", " value=\"", 21917, "\"", 21953, 1);
WriteAttributeValue("", 21925, Model.Filter.POVCharacterID, 21925, 28, false);
            EndWriteAttribute();
            // FocusType and FocusID are posted as a pair, each taken directly from the model with
            // no check that they agree.
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.FocusType\"");
            BeginWriteAttribute("value", " value=\"", 22014, "\"", 22045, 1);
WriteAttributeValue("", 22022, Model.Filter.FocusType, 22022, 23, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.FocusID\"");
            BeginWriteAttribute("value", " value=\"", 22104, "\"", 22133, 1);
WriteAttributeValue("", 22112, Model.Filter.FocusID, 22112, 21, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.ShowWarningsOnly\"");
            BeginWriteAttribute("value", " value=\"", 22201, "\"", 22269, 1);
// The bool is turned into text before writing. For example, true gives "True" from ToString and
// then "true" after lowercasing. Passing the bool itself would fall under Razor's
// conditional-attribute rules, where false drops the attribute, so both states would not post a
// value.
WriteAttributeValue("", 22209, Model.Filter.ShowWarningsOnly.ToString().ToLowerInvariant(), 22209, 60, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.IncludeDismissedWarnings\"");
            BeginWriteAttribute("value", " value=\"", 22345, "\"", 22421, 1);
WriteAttributeValue("", 22353, Model.Filter.IncludeDismissedWarnings.ToString().ToLowerInvariant(), 22353, 68, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <input type=\"hidden\" name=\"Filter.IncludeIntentionalWarnings\"");
            BeginWriteAttribute("value", " value=\"", 22499, "\"", 22577, 1);
WriteAttributeValue("", 22507, Model.Filter.IncludeIntentionalWarnings.ToString().ToLowerInvariant(), 22507, 70, false);
            EndWriteAttribute();
            // The section itself writes no form element. The submit button posts these hidden
            // inputs together with PresetName through whatever form surrounds the place where the
            // section is rendered.
            WriteLiteral(" />\n            <input class=\"form-control form-control-sm\" name=\"PresetName\" placeholder=\"View name\" />\n            <button class=\"btn btn-outline-primary btn-sm\" type=\"submit\">Save view</button>\n        ");
            }
            );
            // SceneID and CharacterID are written with no value attribute, so they post empty
            // unless something changes them in the browser. ReturnProjectID and ReturnBookID carry
            // the page's current project and book with the post.
            DefineSection("Panels", async() => {
            WriteLiteral("\n        <input type=\"hidden\" name=\"SceneID\" />\n        <input type=\"hidden\" name=\"CharacterID\" />\n        <input type=\"hidden\" name=\"ReturnProjectID\"");
            BeginWriteAttribute("value", " value=\"", 27632, "\"", 27664, 1);
WriteAttributeValue("", 27640, Model.Project.ProjectID, 27640, 24, false);
            EndWriteAttribute();
            WriteLiteral(" />\n        <input type=\"hidden\" name=\"ReturnBookID\"");
            BeginWriteAttribute("value", " value=\"", 27717, "\"", 27746, 1);
WriteAttributeValue("", 27725, Model.SelectedBookID, 27725, 21, false);
            EndWriteAttribute();
            WriteLiteral(" />\n        <div class=\"row g-2\">\n            <div class=\"col-6\"><label class=\"form-label\">Role in scene</label>");
               // Each Begin on the scope manager must be matched by the End below, or later tag
               // helpers on the page run in the wrong scope. The select's body holds the empty
               // "Not set" option, and the other options come from Items.
               __tagHelperExecutionContext = __tagHelperScopeManager.Begin("select", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899236970", async() => {
                // This lambda is the select's child content. It does not run at Begin; it runs
                // only when the helper or SetOutputContentAsync asks for the body.
                await new TemplateScope(this).__Core___Tagging_Templates_Option_0();
            }
            );
            // A new SelectTagHelper is created for each select and stored in the same field, so
            // the field only ever refers to the latest one. It must be added to the context before
            // any attribute is set, so that RunAsync will include it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.SelectTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper);
            // The shared HTML attribute is copied to the output as it stands. The helper does not
            // read it.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_24);
// The name comes from a cached attribute whose value is cast to string. It is set on the helper
// and also recorded on the context, so it appears in the helper's attribute list and in the
// rendered tag.
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Name = (string)__tagHelperAttribute_56.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_56);
// The items come from the model's character-role list. Each one becomes an option written after
// the body's own option.
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items = Model.CharacterRoleOptions;
            // Registering asp-items on the context keeps the helper's view of its attributes in
            // step with the property just assigned.
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-items", __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // RunAsync runs every helper added to this context against the select's output.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Only when the helper has not set its own content is the body rendered into the
            // output.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writing the output emits the full select element, including its attributes and
            // content.
            Write(__tagHelperExecutionContext.Output);
            // End returns the enclosing context, or null at the top level. Assigning it back means
            // the field no longer points at this select's context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("</div>\n            <div class=\"col-6\"><label class=\"form-label\">Presence type</label>");
               // The "Presence type" select follows the same steps as the one above. Only its
               // option template, name attribute and item list (PresenceTypeOptions) differ.
               __tagHelperExecutionContext = __tagHelperScopeManager.Begin("select", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899240129", async() => {
                await new TemplateScope(this).__Core___Tagging_Templates_Option_1();
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.SelectTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_24);
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Name = (string)__tagHelperAttribute_57.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_57);
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items = Model.PresenceTypeOptions;
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-items", __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("</div>\n            <div class=\"col-12\"><label class=\"form-label\">Current location</label>");
               // The "Current location" select uses LocationOptions and its own option template.
               // It also spans the full row width (col-12), where the two selects above each take
               // half (col-6).
               __tagHelperExecutionContext = __tagHelperScopeManager.Begin("select", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899243291", async() => {
                await new TemplateScope(this).__Core___Tagging_Templates_Option_2();
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.SelectTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_24);
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Name = (string)__tagHelperAttribute_33.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_33);
__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items = Model.LocationOptions;
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-items", __Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Only "Add Character" submits the form. Cancel has type="button", so clicking it
            // never posts; the data-drag-cancel attribute gives script a hook for it.
            WriteLiteral("</div>\n        </div>\n        <div class=\"button-row mt-2\">\n            <button class=\"btn btn-primary btn-sm\" type=\"submit\">Add Character</button>\n            <button class=\"btn btn-outline-secondary btn-sm\" type=\"button\" data-drag-cancel>Cancel</button>\n        </div>\n    ");
            }
            );
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
