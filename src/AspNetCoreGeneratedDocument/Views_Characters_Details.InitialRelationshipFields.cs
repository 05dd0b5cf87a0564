/*
 * Renders the editable fields for a character's initial relationship on the character details
 * page, writing markup straight to the page output. The method takes the page and the current
 * relationship from efc, then writes four hidden identity inputs, four dropdowns, an intensity
 * slider, two checkboxes, a notes box and a submit button, in that order. Each dropdown option
 * goes through the same tag-helper sequence: open a scope, attach an OptionTagHelper, set its
 * value and a conditional selected attribute, run it, write its output and close the scope.
 * Preselection comes from comparing each option's Value string with IDs held on relationship,
 * initialSourceId and initialRelatedId.
 */
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using PlotLine.Services;
    using PlotLine.Models;
    using Microsoft.AspNetCore.Http;
    using PlotLine;
    using PlotLine.ViewModels;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Characters/Details.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed partial class Views_Characters_Details : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::PlotLine.ViewModels.CharacterDetailViewModel>
    {
        private sealed partial class iv
        {
            /// <summary>
            /// Writes every element in a fixed order onto the page taken from efc, so the markup
            /// appears wherever this is awaited. It completes only after each option tag helper has
            /// been awaited, so callers must await it before writing the markup that follows.
            /// </summary>
            internal async Task WriteInitialRelationshipFieldsAsync()
            {
                // page supplies the writer, the tag-helper state and the Model for every later
                // step. relationship supplies the stored values that prefill each field.
                var page = efc.efa;
                var relationship = efc.relationship;

                // The identifiers go back with the form as hidden inputs. Each value passes
                // through the attribute writer rather than WriteLiteral, so it is HTML-encoded
                // inside the quotes.
                page.WriteLiteral("\n                                    <input type=\"hidden\" name=\"CharacterRelationshipID\"");
                page.BeginWriteAttribute("value", " value=\"", 7567, "\"", 7612, 1);
                page.WriteAttributeValue("", 7575, relationship.CharacterRelationshipID, 7575, 37, false);
                page.EndWriteAttribute();
                page.WriteLiteral(" />\n                                    <input type=\"hidden\" name=\"ProjectID\"");
                page.BeginWriteAttribute("value", " value=\"", 7690, "\"", 7722, 1);
                page.WriteAttributeValue("", 7698, page.Model.Project.ProjectID, 7698, 24, false);
                page.EndWriteAttribute();
                page.WriteLiteral(" />\n                                    <input type=\"hidden\" name=\"CharacterID\"");
                page.BeginWriteAttribute("value", " value=\"", 7802, "\"", 7826, 1);
                // CharacterID is filled from initialSourceId, not from the Model's character,
                // which is written separately into ReturnCharacterID below.
                page.WriteAttributeValue("", 7810, initialSourceId, 7810, 16, false);
                page.EndWriteAttribute();
                page.WriteLiteral(" />\n                                    <input type=\"hidden\" name=\"ReturnCharacterID\"");
                page.BeginWriteAttribute("value", " value=\"", 7912, "\"", 7948, 1);
                page.WriteAttributeValue("", 7920, page.Model.Character.CharacterID, 7920, 28, false);
                page.EndWriteAttribute();
                // The related-character select carries required, so the browser blocks submission
                // until a character is chosen.
                page.WriteLiteral(" />\n                                    <div class=\"col-md-6\">\n                                        <label class=\"form-label\">Related character</label>\n                                        <select class=\"form-select form-select-sm\" name=\"RelatedCharacterID\" required>\n");
                // Drops the option whose Value equals initialSourceId as text, so the source
                // character is not offered as its own partner. For example, with initialSourceId
                // 12 the option "12" is skipped and "7" is kept. The comparison is an ordinal
                // string match, so a Value of "012" would still appear.
                foreach (var option in page.Model.CharacterOptions.Where(x => x.Value != initialSourceId.ToString()))
                {
                    // A new optionScope is created on each pass and holds this option and a back
                    // reference. Its efh member is handed to Begin as the option's content
                    // delegate.
                    var optionScope = new iw();
                    optionScope.efg = this;
                    optionScope.option = option;
                    page.WriteLiteral("                                                ");
                    // Begin pushes a fresh execution context for this option. It must be paired
                    // with the End call at the bottom of the loop; otherwise later tag helpers
                    // would run against this option's context.
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f379437", optionScope.efh);
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    // The value is written into a buffer between BeginWriteTagHelperAttribute and
                    // EndWriteTagHelperAttribute. The buffered string then becomes both the tag
                    // helper's Value and the rendered value attribute.
                    page.BeginWriteTagHelperAttribute();
                    page.WriteLiteral(option.Value);
                    page.__tagHelperStringValueBuffer = page.EndWriteTagHelperAttribute();
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = page.__tagHelperStringValueBuffer;
                    page.__tagHelperExecutionContext.AddTagHelperAttribute("value", page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    // selected is a conditional attribute with a single bool value: true renders
                    // it and false omits it. For example, with initialRelatedId 7, only option "7"
                    // is rendered as selected.
                    page.BeginAddHtmlAttributeValues(page.__tagHelperExecutionContext, "selected", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    page.AddHtmlAttributeValue("", 8499, option.Value == initialRelatedId.ToString(), 8499, 46, false);
                    page.EndAddHtmlAttributeValues(page.__tagHelperExecutionContext);
                    // After the helpers run, SetOutputContentAsync runs the content delegate to
                    // produce the option text, but only if no helper has already modified the
                    // content.
                    await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                    if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    // Writes the finished option element, then End pops the scope and puts the
                    // previous context back into __tagHelperExecutionContext.
                    page.Write(page.__tagHelperExecutionContext.Output);
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                    page.WriteLiteral("\n");
                }
                page.WriteLiteral("                                        </select>\n                                    </div>\n                                    <div class=\"col-md-6\">\n                                        <label class=\"form-label\">Relationship type</label>\n                                        <select class=\"form-select form-select-sm\" name=\"RelationshipTypeID\">\n");
                // Relationship types are not filtered, and preselection matches
                // relationship.RelationshipTypeID as text. There is no leading blank option, so
                // when nothing matches the browser shows the first type.
                foreach (var option in page.Model.RelationshipTypeOptions)
                {
                    var optionScope = new ix();
                    optionScope.efi = this;
                    optionScope.option = option;
                    page.WriteLiteral("                                                ");
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f382807", optionScope.efj);
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    page.BeginWriteTagHelperAttribute();
                    page.WriteLiteral(option.Value);
                    page.__tagHelperStringValueBuffer = page.EndWriteTagHelperAttribute();
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = page.__tagHelperStringValueBuffer;
                    page.__tagHelperExecutionContext.AddTagHelperAttribute("value", page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    page.BeginAddHtmlAttributeValues(page.__tagHelperExecutionContext, "selected", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    page.AddHtmlAttributeValue("", 9202, option.Value == relationship.RelationshipTypeID.ToString(), 9202, 61, false);
                    page.EndAddHtmlAttributeValues(page.__tagHelperExecutionContext);
                    await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                    if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    page.Write(page.__tagHelperExecutionContext.Output);
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                    page.WriteLiteral("\n");
                }
                // Before the state list, a leading "No awareness state" option is written so the
                // awareness can be left unset.
                page.WriteLiteral("                                        </select>\n                                    </div>\n                                    <div class=\"col-md-6\">\n                                        <label class=\"form-label\">Awareness</label>\n                                        <select class=\"form-select form-select-sm\" name=\"InitialRelationshipStateID\">\n                                            ");
                page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f385896", async() => {
                    page.WriteLiteral("No awareness state");
                }
                );
                page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                // The leading option's value comes from the prebuilt __tagHelperAttribute_21. The
                // "Project start" book option reuses the same object, so both leading options post
                // the same value.
                page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_21.Value;
                page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_21);
                // This option has no selected attribute of its own. It is shown when no listed
                // state is marked, because the browser falls back to the first option.
                await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                page.Write(page.__tagHelperExecutionContext.Output);
                page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                page.WriteLiteral("\n");
                // Awareness states follow the leading option in the order RelationshipStateOptions
                // yields them.
                foreach (var option in page.Model.RelationshipStateOptions)
                {
                    var optionScope = new iy();
                    optionScope.efk = this;
                    optionScope.option = option;
                    page.WriteLiteral("                                                ");
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f387497", optionScope.efl);
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    page.BeginWriteTagHelperAttribute();
                    page.WriteLiteral(option.Value);
                    page.__tagHelperStringValueBuffer = page.EndWriteTagHelperAttribute();
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = page.__tagHelperStringValueBuffer;
                    page.__tagHelperExecutionContext.AddTagHelperAttribute("value", page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    page.BeginAddHtmlAttributeValues(page.__tagHelperExecutionContext, "selected", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    // InitialRelationshipStateID is nullable. When it is null, ?.ToString() gives
                    // null, so no option whose Value holds text is marked selected and the leading
                    // option stays shown.
                    page.AddHtmlAttributeValue("", 10010, option.Value == relationship.InitialRelationshipStateID?.ToString(), 10010, 70, false);
                    page.EndAddHtmlAttributeValues(page.__tagHelperExecutionContext);
                    await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                    if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    page.Write(page.__tagHelperExecutionContext.Output);
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                    page.WriteLiteral("\n");
                }
                page.WriteLiteral("                                        </select>\n                                    </div>\n                                    <div class=\"col-md-6\">\n                                        <label class=\"form-label\">Initial book</label>\n                                        <select class=\"form-select form-select-sm\" name=\"InitialBookID\">\n                                            ");
                // A leading "Project start" option is written first, so a relationship with no
                // initial book can be posted.
                page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f390587", async() => {
                    page.WriteLiteral("Project start");
                }
                );
                page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_21.Value;
                page.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_21);
                await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await page.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                page.Write(page.__tagHelperExecutionContext.Output);
                page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                page.WriteLiteral("\n");
                // Book options follow the leading option in the order BookOptions yields them.
                foreach (var option in page.Model.BookOptions)
                {
                    var optionScope = new iz();
                    optionScope.efm = this;
                    optionScope.option = option;
                    page.WriteLiteral("                                                ");
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "79d25bcfc6eb5b354203c0e929c9e648e649594ad13bbb5115ae1b791c7293f392170", optionScope.efn);
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = page.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    page.__tagHelperExecutionContext.Add(page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    page.BeginWriteTagHelperAttribute();
                    page.WriteLiteral(option.Value);
                    page.__tagHelperStringValueBuffer = page.EndWriteTagHelperAttribute();
                    page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = page.__tagHelperStringValueBuffer;
                    page.__tagHelperExecutionContext.AddTagHelperAttribute("value", page.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    page.BeginAddHtmlAttributeValues(page.__tagHelperExecutionContext, "selected", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    // InitialBookID is nullable like the awareness ID. A null ID marks no listed
                    // book, which leaves "Project start" displayed.
                    page.AddHtmlAttributeValue("", 10799, option.Value == relationship.InitialBookID?.ToString(), 10799, 57, false);
                    page.EndAddHtmlAttributeValues(page.__tagHelperExecutionContext);
                    await page.__tagHelperRunner.RunAsync(page.__tagHelperExecutionContext);
                    if (!page.__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await page.__tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    page.Write(page.__tagHelperExecutionContext.Output);
                    page.__tagHelperExecutionContext = page.__tagHelperScopeManager.End();
                    page.WriteLiteral("\n");
                }
                page.WriteLiteral("                                        </select>\n                                    </div>\n                                    <div class=\"col-md-8\">\n                                        <label class=\"form-label\">Confidence / intensity <output>");
                // A null intensity is shown as 5 here and in the slider below, so both start in
                // step. A stored value outside 1 to 10, such as 12, appears here as written, while
                // the browser clamps the slider to 10.
                page.Write(relationship.InitialIntensity ?? 5);
                page.WriteLiteral("</output></label>\n                                        <input class=\"form-range\" name=\"InitialIntensity\" type=\"range\" min=\"1\" max=\"10\" step=\"1\"");
                page.BeginWriteAttribute("value", " value=\"", 11358, "\"", 11403, 1);
                // Uses the same default of 5 as the label, so a null intensity posts 5 unless the
                // user moves the slider.
                page.WriteAttributeValue("", 11366, relationship.InitialIntensity ?? 5, 11366, 37, false);
                page.EndWriteAttribute();
                // The inline handler reaches the input's previous sibling, the label, and updates
                // the output inside it as the slider moves. For example, dragging from 5 to 8
                // changes the label to 8 before anything is posted.
                page.WriteLiteral(" oninput=\"this.previousElementSibling.querySelector('output').value = this.value\" />\n                                    </div>\n                                    <div class=\"col-md-4\">\n                                        <label class=\"form-check mt-4\">\n                                            <input class=\"form-check-input\" name=\"IsReciprocal\" type=\"checkbox\" value=\"true\"");
                // checked is a conditional attribute: when IsReciprocal is false it is omitted, so
                // the box renders unchecked.
                page.BeginWriteAttribute("checked", " checked=\"", 11889, "\"", 11925, 1);
                page.WriteAttributeValue("", 11899, relationship.IsReciprocal, 11899, 26, false);
                page.EndWriteAttribute();
                // The hidden "false" input follows the checkbox. When the box is checked, the form
                // posts true then false, and the binder takes the first value, true. When
                // unchecked, only false is posted. Placing the hidden input first would always
                // bind false.
                page.WriteLiteral(" />\n                                            <input type=\"hidden\" name=\"IsReciprocal\" value=\"false\" />\n                                            <span class=\"form-check-label\">Reciprocal</span>\n                                        </label>\n                                        <label class=\"form-check\">\n                                            <input class=\"form-check-input\" name=\"ReaderInitiallyKnows\" type=\"checkbox\" value=\"true\"");
                // Same conditional checked handling as the reciprocal box, driven by
                // ReaderInitiallyKnows.
                page.BeginWriteAttribute("checked", " checked=\"", 12381, "\"", 12425, 1);
                page.WriteAttributeValue("", 12391, relationship.ReaderInitiallyKnows, 12391, 34, false);
                page.EndWriteAttribute();
                // Same checkbox-then-hidden order as above, so an unchecked box still posts an
                // explicit false for ReaderInitiallyKnows.
                page.WriteLiteral(" />\n                                            <input type=\"hidden\" name=\"ReaderInitiallyKnows\" value=\"false\" />\n                                            <span class=\"form-check-label\">Reader initially knows</span>\n                                        </label>\n                                    </div>\n                                    <div class=\"col-12\">\n                                        <label class=\"form-label\">Notes</label>\n                                        <textarea class=\"form-control form-control-sm\" name=\"Notes\" rows=\"2\">");
                // Write HTML-encodes the notes, so any markup they contain shows as text inside
                // the textarea. Null notes leave it empty.
                page.Write(relationship.Notes);
                // The submit button posts every field written above under its name attribute.
                page.WriteLiteral("</textarea>\n                                    </div>\n                                    <div class=\"col-12\">\n                                        <button class=\"btn btn-outline-primary btn-sm\" type=\"submit\">Save initial relationship</button>\n                                    </div>\n                                ");
            }
        }
    }
}
