#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Mvc;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using PlotLine.Models;
    using PlotLine.ViewModels;
    using PlotLine.Services;

    internal sealed partial class Views_Timeline_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PlotLine.ViewModels.TimelineViewModel>
    {
        #pragma warning disable 1998
        private sealed partial class TemplateScope
        {
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_6() {
                hmk.WriteLiteral("Character");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_7() {
                hmk.WriteLiteral("Story asset");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_8() {
                hmk.WriteLiteral("Plot line");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_9() {
                hmk.WriteLiteral("Plot thread");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_10() {
                hmk.WriteLiteral("Location");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_11() {
                hmk.WriteLiteral("Scene");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_12() {
                hmk.WriteLiteral("Clear filters");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_13() {
                hmk.WriteLiteral("Compact");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_14() {
                hmk.WriteLiteral("Comfortable");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_15() {
                hmk.WriteLiteral("Expanded");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_16() {
                hmk.WriteLiteral("Book");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_17() {
                hmk.WriteLiteral("Chapter");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_18() {
                hmk.WriteLiteral("Scene Detail");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_19() {
                hmk.WriteLiteral("Jump to scene");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_20() {
                hmk.WriteLiteral("Jump to warning");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_21() {
                hmk.WriteLiteral("Jump to lane item");
            }

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_1() {
                hmk.WriteLiteral("Clear focus");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_2() {
                hmk.WriteLiteral("Review warnings");
            }

            internal bool IsSelected(Scene scene) => scene.SceneID == hmk.Model.SelectedSceneID;

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Option_0() {
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899237221", __Core___Tagging_Templates_Tag_Template_3);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                hmk.__tagHelperExecutionContext.Add(hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_13.Value;
                hmk.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_13);
                await hmk.__tagHelperRunner.RunAsync(hmk.__tagHelperExecutionContext);
                if (!hmk.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await hmk.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                hmk.Write(hmk.__tagHelperExecutionContext.Output);
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.End();
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_3() {
                hmk.WriteLiteral("Not set");
            }

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Option_1() {
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899240380", __Core___Tagging_Templates_Tag_Template_4);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                hmk.__tagHelperExecutionContext.Add(hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_13.Value;
                hmk.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_13);
                await hmk.__tagHelperRunner.RunAsync(hmk.__tagHelperExecutionContext);
                if (!hmk.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await hmk.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                hmk.Write(hmk.__tagHelperExecutionContext.Output);
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.End();
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_4() {
                hmk.WriteLiteral("Not set");
            }

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Option_2() {
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899243542", __Core___Tagging_Templates_Tag_Template_5);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                hmk.__tagHelperExecutionContext.Add(hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_13.Value;
                hmk.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_13);
                await hmk.__tagHelperRunner.RunAsync(hmk.__tagHelperExecutionContext);
                if (!hmk.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await hmk.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                hmk.Write(hmk.__tagHelperExecutionContext.Output);
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.End();
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_5() {
                hmk.WriteLiteral("Optional");
            }

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Option_3() {
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899251993", __Core___Tagging_Templates_Tag_Template_22);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                hmk.__tagHelperExecutionContext.Add(hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_13.Value;
                hmk.__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_13);
                await hmk.__tagHelperRunner.RunAsync(hmk.__tagHelperExecutionContext);
                if (!hmk.__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await hmk.__tagHelperExecutionContext.SetOutputContentAsync();
                }
                hmk.Write(hmk.__tagHelperExecutionContext.Output);
                hmk.__tagHelperExecutionContext = hmk.__tagHelperScopeManager.End();
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_22() {
                hmk.WriteLiteral("Optional");
            }

            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_23() {
                hmk.WriteLiteral("Optional");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_24() {
                hmk.WriteLiteral("Optional");
            }
            internal async global::System.Threading.Tasks.Task __Core___Tagging_Templates_Tag_Template_25() {
                hmk.WriteLiteral("Optional");
            }
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
