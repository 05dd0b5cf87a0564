#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor;
    using PlotLine;
    using PlotLine.Data;
    using PlotLine.ViewModels;

    internal sealed partial class Views_Timeline_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::PlotLine.ViewModels.TimelineViewModel>
    {
        private sealed partial class aaa
        {
            internal sealed partial class bps :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// Resumes from the state held in rtx. State 1 means the SetOutputContentAsync
                /// await is pending, state 0 means the RunAsync await is pending, and any other
                /// value starts from the first literal. Each call runs until an awaiter is not yet
                /// complete, saves it in rua and returns; the builder in rty calls MoveNext again
                /// when that task finishes.
                /// </summary>
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    // The entry value is copied to a local so the branches test the state as it
                    // was on entry, while rtx is rewritten as the machine moves on.
                    int state = this.rtx;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        bps machine;
                        // State 1: the content await has finished, so resuming skips the tag
                        // helper setup and RunAsync and goes straight to writing the output.
                        if (state == 1)
                        {
                            awaiter = this.rua;
                            // Clearing rua releases the completed task, and -1 is a value that
                            // matches neither resume branch while this call is running.
                            this.rua = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.rtx = state = -1;
                            // GetResult rethrows any exception from SetOutputContentAsync, which
                            // the catch turns into a faulted task.
                            awaiter.GetResult();
                        }
                        else
                        {
                            // State 0: RunAsync has finished. Control falls through to the
                            // GetResult call after this branch and then to the content check.
                            if (state == 0)
                            {
                                awaiter = this.rua;
                                this.rua = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.rtx = state = -1;
                            }
                            else
                            {
                                // First run. Writes the hidden inputs: ProjectID and ReturnBookID
                                // get values from the model, while FromLocationID and ToLocationID
                                // are written with no value at all. A null Model.Project throws at
                                // the ProjectID read, and the catch ends the machine with state
                                // -2.
                                this.rtz.hmk.WriteLiteral("\n        <input type=\"hidden\" name=\"ProjectID\"");
                                // BeginWriteAttribute opens the value attribute with its prefix,
                                // its closing quote and a count of 1 value. WriteAttributeValue
                                // with false as the last argument HTML-encodes the model value,
                                // and EndWriteAttribute writes the closing quote.
                                this.rtz.hmk.BeginWriteAttribute("value", " value=\"", 32378, "\"", 32410, 1);
                                this.rtz.hmk.WriteAttributeValue("", 32386, this.rtz.hmk.Model.Project.ProjectID, 32386, 24, false);
                                this.rtz.hmk.EndWriteAttribute();
                                this.rtz.hmk.WriteLiteral(" />\n        <input type=\"hidden\" name=\"ReturnBookID\"");
                                this.rtz.hmk.BeginWriteAttribute("value", " value=\"", 32463, "\"", 32492, 1);
                                // SelectedBookID is written the same way as ProjectID, so the form
                                // posts the book to return to alongside the project.
                                this.rtz.hmk.WriteAttributeValue("", 32471, this.rtz.hmk.Model.SelectedBookID, 32471, 21, false);
                                this.rtz.hmk.EndWriteAttribute();
                                // The div opened here for the relationship type stays open; the
                                // literal written after the select closes it.
                                this.rtz.hmk.WriteLiteral(" />\n        <input type=\"hidden\" name=\"FromLocationID\" />\n        <input type=\"hidden\" name=\"ToLocationID\" />\n        <div class=\"row g-2\">\n            <div class=\"col-12\"><label class=\"form-label\">Relationship type</label>");
                                // Pushes a new execution context for a select with start and end
                                // tags. Its child content delegate is empty, so the select's
                                // options come only from the helper. End restores the previous
                                // context after the output is written.
                                this.rtz.hmk.__tagHelperExecutionContext = this.rtz.hmk.__tagHelperScopeManager.Begin("select", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899274164", async() => {
                                }
                                );
                                // The helper is created after Begin and added to the new context,
                                // so RunAsync processes it. Adding it before Begin would attach it
                                // to the enclosing context instead.
                                this.rtz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper = this.rtz.hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.SelectTagHelper>();
                                this.rtz.hmk.__tagHelperExecutionContext.Add(this.rtz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper);
                                // Adds a plain HTML attribute from the static
                                // __tagHelperAttribute_24, which is copied to the output and not
                                // bound to the helper.
                                this.rtz.hmk.__tagHelperExecutionContext.AddHtmlAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_24);
                                // Name comes from the static attribute _70, and the same attribute
                                // is recorded on the context so the rendered tag carries it.
                                this.rtz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Name = (string)global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_70.Value;
                                this.rtz.hmk.__tagHelperExecutionContext.AddTagHelperAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_70);
                                // Items comes from Model.LocationRelationshipTypeOptions, and
                                // SelectTagHelper writes one option for each item into the select.
                                // Recording it as asp-items keeps the context's attribute list in
                                // line with the properties that were set.
                                this.rtz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items = this.rtz.hmk.Model.LocationRelationshipTypeOptions;
                                this.rtz.hmk.__tagHelperExecutionContext.AddTagHelperAttribute("asp-items", this.rtz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_SelectTagHelper.Items, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                                // Runs every helper added to this context. If the task is not yet
                                // complete, state 0 and the awaiter are stored and MoveNext
                                // returns; rty calls it again on completion.
                                awaiter = this.rtz.hmk.__tagHelperRunner.RunAsync(this.rtz.hmk.__tagHelperExecutionContext).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rtx = state = 0;
                                    this.rua = awaiter;
                                    // AwaitUnsafeOnCompleted takes the machine by ref, so this is
                                    // first copied into a local.
                                    machine = this;
                                    this.rty.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bps>(ref awaiter, ref machine);
                                    return;
                                }
                            }
                            // Reached on the first run when RunAsync finished at once, or on
                            // resume from state 0. It rethrows any exception RunAsync raised.
                            awaiter.GetResult();
                            // When the helper has not set the content itself,
                            // SetOutputContentAsync renders the child content delegate into the
                            // output. Here that delegate is empty. When IsContentModified is true
                            // the step is skipped, so the helper's own content is kept.
                            if (!this.rtz.hmk.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                awaiter = this.rtz.hmk.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    // Suspends in state 1 so the next MoveNext resumes after this
                                    // await.
                                    this.rtx = state = 1;
                                    this.rua = awaiter;
                                    machine = this;
                                    this.rty.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bps>(ref awaiter, ref machine);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        // Writes the finished select tag to the page. End then pops this scope and
                        // puts the enclosing context back into __tagHelperExecutionContext, which
                        // later tag helpers on the page depend on.
                        this.rtz.hmk.Write(this.rtz.hmk.__tagHelperExecutionContext.Output);
                        this.rtz.hmk.__tagHelperExecutionContext = this.rtz.hmk.__tagHelperScopeManager.End();
                        // Writes the closing markup: six checkboxes that each post the value true
                        // when checked, the Notes textarea and the Save and Cancel buttons. An
                        // unchecked box posts nothing for its name. The Save button text is split
                        // across two WriteLiteral calls, and the output is the same as if it were
                        // written in one.
                        this.rtz.hmk.WriteLiteral("</div>\n            <div class=\"col-12 drag-check-grid\">\n                <label><input type=\"checkbox\" name=\"IsBidirectional\" value=\"true\" /> Bidirectional</label>\n                <label><input type=\"checkbox\" name=\"CanHearNormalSpeech\" value=\"true\" /> Can hear speech</label>\n                <label><input type=\"checkbox\" name=\"CanHearLoudNoise\" value=\"true\" /> Can hear loud noise</label>\n                <label><input type=\"checkbox\" name=\"CanSeeMovement\" value=\"true\" /> Can see movement</label>\n                <label><input type=\"checkbox\" name=\"CanSeeClearly\" value=\"true\" /> Can see clearly</label>\n                <label><input type=\"checkbox\" name=\"CanTravelDirectly\" value=\"true\" /> Can travel directly</label>\n            </div>\n            <div class=\"col-12\"><label class=\"form-label\">Notes</label><textarea class=\"form-control form-control-sm\" name=\"Notes\" rows=\"2\"></textarea></div>\n        </div>\n        <div class=\"button-row mt-2\">\n            <button class=\"btn btn-primary btn-sm\" type=\"submit\">Save</bu");
                        this.rtz.hmk.WriteLiteral("tton>\n            <button class=\"btn btn-outline-secondary btn-sm\" type=\"button\" data-drag-cancel>Cancel</button>\n        </div>\n    ");
                    }
                    catch (global::System.Exception ex)
                    {
                        // Any exception, including one rethrown by GetResult, ends the machine
                        // with state -2 and faults the task built by rty. The return skips
                        // SetResult.
                        this.rtx = -2;
                        this.rty.SetException(ex);
                        return;
                    }
                    // Normal completion: state -2 marks the machine finished, and SetResult
                    // completes the task its caller awaits.
                    this.rtx = -2;
                    this.rty.SetResult();
                }
                
                /// <summary>
                /// DebuggerHidden keeps the debugger from stepping into this method. The body is
                /// empty, so a call to it changes nothing.
                /// </summary>
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Writes the scene move modal's header, body and footer in one synchronous pass. It
            /// has no awaits, so its state rub only ever becomes -2.
            /// </summary>
            internal sealed class bpt :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rub holds the state. This machine writes into it only when it finishes or fails.
                /// </summary>
                public int rub;
                /// <summary>
                /// ruc builds the task handed to the caller and receives either the result or the
                /// exception.
                /// </summary>
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder ruc;
                /// <summary>
                /// rud gives access to hmk, whose output and Model are used for every write.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa rud;
                
                
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    // Nothing here awaits, so the whole body runs on the first MoveNext call and
                    // the task is complete before it returns.
                    try
                    {
                        // The header text, the close button and the first hidden input are fixed
                        // text. Only the attribute values that follow take data from the model.
                        this.rud.hmk.WriteLiteral("\n                <div class=\"modal-header\">\n                    <div>\n                        <p class=\"eyebrow mb-1\">Scene move</p>\n                        <h2 class=\"modal-title\" id=\"sceneMoveModalTitle\" data-scene-move-title>Move Scene?</h2>\n                    </div>\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Cancel move\"></button>\n                </div>\n                <div class=\"modal-body\">\n                    <input type=\"hidden\" name=\"ProjectID\"");
                        this.rud.hmk.BeginWriteAttribute("value", " value=\"", 34939, "\"", 34971, 1);
                        // ProjectID is HTML-encoded because the literal flag is false. A null
                        // Model.Project throws here and faults ruc.
                        this.rud.hmk.WriteAttributeValue("", 34947, this.rud.hmk.Model.Project.ProjectID, 34947, 24, false);
                        this.rud.hmk.EndWriteAttribute();
                        this.rud.hmk.WriteLiteral(" />\n                    <input type=\"hidden\" name=\"BookID\"");
                        this.rud.hmk.BeginWriteAttribute("value", " value=\"", 35030, "\"", 35059, 1);
                        this.rud.hmk.WriteAttributeValue("", 35038, this.rud.hmk.Model.SelectedBookID, 35038, 21, false);
                        this.rud.hmk.EndWriteAttribute();
                        // SceneID, AnchorSceneID, TargetChapterID and Position are written with no
                        // value attribute. ReturnSelectedSceneID is the one input in this literal
                        // that gets a model value.
                        this.rud.hmk.WriteLiteral(" />\n                    <input type=\"hidden\" name=\"SceneID\" />\n                    <input type=\"hidden\" name=\"AnchorSceneID\" />\n                    <input type=\"hidden\" name=\"TargetChapterID\" />\n                    <input type=\"hidden\" name=\"Position\" />\n                    <input type=\"hidden\" name=\"ReturnSelectedSceneID\"");
                        this.rud.hmk.BeginWriteAttribute("value", " value=\"", 35384, "\"", 35414, 1);
                        // SelectedSceneID is encoded and written the same way as ProjectID and
                        // SelectedBookID.
                        this.rud.hmk.WriteAttributeValue("", 35392, this.rud.hmk.Model.SelectedSceneID, 35392, 22, false);
                        this.rud.hmk.EndWriteAttribute();
                        // The data-scene-move-summary paragraph is written empty. The submit
                        // button carries data-scene-move-submit, and both the header close button
                        // and the Cancel button carry data-bs-dismiss.
                        this.rud.hmk.WriteLiteral(" />\n                    <p class=\"scene-move-summary\" data-scene-move-summary></p>\n                    <div class=\"focused-validation-summary\">\n                        <span>After moving, PlotWeaver Studio will run continuity validation.</span>\n                        <span>Existing links, events, metrics, purposes, characters, assets, warnings and dependencies stay attached to the same SceneID.</span>\n                    </div>\n                </div>\n                <div class=\"modal-footer\">\n                    <button class=\"btn btn-primary\" type=\"submit\" data-scene-move-submit>Move Scene</button>\n                    <button class=\"btn btn-outline-secondary\" type=\"button\" data-bs-dismiss=\"modal\">Cancel</button>\n                </div>\n            ");
                    }
                    catch (global::System.Exception ex)
                    {
                        // A failed write sets state -2 and faults ruc. The return keeps SetResult
                        // from running afterwards.
                        this.rub = -2;
                        this.ruc.SetException(ex);
                        return;
                    }
                    // Success path: sets state -2 and completes ruc's task.
                    this.rub = -2;
                    this.ruc.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Writes aaa's timelineMetricShapePayload as JSON text in one synchronous step.
            /// </summary>
            internal sealed class bpu :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rue is the state. It is set only to -2, when the write succeeds or fails.
                /// </summary>
                public int rue;
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder ruf;
                /// <summary>
                /// rug supplies both the page object hmk and the payload being serialized.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa rug;
                
                
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    try
                    {
                        // JsonSerializer.Serialize turns the payload into JSON text with default
                        // options. Html.Raw makes Write emit that text unchanged instead of
                        // HTML-encoding it, so quotes and brackets reach the page as written. If
                        // the payload is null, the text written is null. A serialization error
                        // faults ruf.
                        this.rug.hmk.Write(this.rug.hmk.Html.Raw(global::System.Text.Json.JsonSerializer.Serialize(this.rug.timelineMetricShapePayload)));
                    }
                    catch (global::System.Exception ex)
                    {
                        // Any exception from serializing or writing ends here with state -2 and a
                        // faulted task.
                        this.rue = -2;
                        this.ruf.SetException(ex);
                        return;
                    }
                    // No await occurs, so the task completes within the first MoveNext call.
                    this.rue = -2;
                    this.ruf.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Renders a self-closing partial tag with a newline before and after it, following the
            /// same order of Begin, RunAsync, content check, Write and End as the select.
            /// </summary>
            internal sealed class bpv :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// ruh is the state: 0 while RunAsync is pending, 1 while SetOutputContentAsync is
                /// pending and -2 when done.
                /// </summary>
                public int ruh;
                /// <summary>
                /// rui schedules resumption through AwaitUnsafeOnCompleted and completes or faults
                /// the task.
                /// </summary>
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder rui;
                /// <summary>
                /// ruj is the aaa instance whose hmk receives the output.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa ruj;
                
                /// <summary>
                /// Holds the awaiter only while the machine is suspended. It is reset to default on
                /// resume so the finished task is no longer referenced.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
                
                /// <summary>
                /// Each call resumes from ruh. The awaiter is kept in pendingAwaiter, and the same
                /// two await points are used as in bps.
                /// </summary>
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    // The state is read once on entry, so writes to ruh later in the same call do
                    // not change which branch runs.
                    int state = this.ruh;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        bpv machine;
                        // State 1: the content await has finished. After GetResult the method goes
                        // straight to writing the output.
                        if (state == 1)
                        {
                            awaiter = this.pendingAwaiter;
                            this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.ruh = state = -1;
                            awaiter.GetResult();
                        }
                        else
                        {
                            // State 0: RunAsync has finished. Control falls through to the shared
                            // GetResult and the content check.
                            if (state == 0)
                            {
                                awaiter = this.pendingAwaiter;
                                this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.ruh = state = -1;
                            }
                            else
                            {
                                this.ruj.hmk.WriteLiteral("\n    ");
                                // SelfClosing with an empty child delegate, so the partial tag has
                                // no body of its own.
                                this.ruj.hmk.__tagHelperExecutionContext = this.ruj.hmk.__tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899398168", async() => {
                                }
                                );
                                // The helper is added to the context returned by Begin, so it runs
                                // as part of this scope only.
                                this.ruj.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = this.ruj.hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
                                this.ruj.hmk.__tagHelperExecutionContext.Add(this.ruj.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
                                // Name comes from the static attribute _93 and selects the partial
                                // view that PartialTagHelper renders when RunAsync runs.
                                this.ruj.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_93.Value;
                                this.ruj.hmk.__tagHelperExecutionContext.AddTagHelperAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_93);
                                // Any exception from rendering the partial surfaces at GetResult
                                // and faults rui through the catch.
                                awaiter = this.ruj.hmk.__tagHelperRunner.RunAsync(this.ruj.hmk.__tagHelperExecutionContext).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    // Suspends in state 0. On resume the awaiter is taken back
                                    // from pendingAwaiter.
                                    this.ruh = state = 0;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.rui.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpv>(ref awaiter, ref machine);
                                    return;
                                }
                            }
                            // Shared path for the first run and for resume from state 0. It
                            // rethrows any RunAsync failure.
                            awaiter.GetResult();
                            // The empty child delegate is rendered only if the helper left the
                            // content unmodified.
                            if (!this.ruj.hmk.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                awaiter = this.ruj.hmk.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.ruh = state = 1;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.rui.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpv>(ref awaiter, ref machine);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        // The output is written before End, because End replaces
                        // __tagHelperExecutionContext with the enclosing context.
                        this.ruj.hmk.Write(this.ruj.hmk.__tagHelperExecutionContext.Output);
                        this.ruj.hmk.__tagHelperExecutionContext = this.ruj.hmk.__tagHelperScopeManager.End();
                        this.ruj.hmk.WriteLiteral("\n");
                    }
                    catch (global::System.Exception ex)
                    {
                        // Ends in state -2 with the exception handed to rui.
                        this.ruh = -2;
                        this.rui.SetException(ex);
                        return;
                    }
                    // Sets the final state -2 and completes the task.
                    this.ruh = -2;
                    this.rui.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Renders an option whose text is All books and whose value comes from the static
            /// attribute _13.
            /// </summary>
            internal sealed class bpw :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rul is the state: 0 while RunAsync is pending, 1 while SetOutputContentAsync is
                /// pending and -2 when finished.
                /// </summary>
                public int rul;
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder rum;
                /// <summary>
                /// ruo is the aaa instance that holds hmk and the cached child delegate hml.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa ruo;
                
                /// <summary>
                /// Keeps the awaiter across a suspension and is cleared as soon as the machine
                /// resumes.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
                
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    int state = this.rul;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        bpw machine;
                        // State 1: the option's content has been rendered, so only GetResult,
                        // Write and End remain.
                        if (state == 1)
                        {
                            awaiter = this.pendingAwaiter;
                            this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.rul = state = -1;
                            awaiter.GetResult();
                        }
                        else
                        {
                            // State 0: RunAsync has finished. Control continues with the GetResult
                            // after this branch.
                            if (state == 0)
                            {
                                awaiter = this.pendingAwaiter;
                                this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.rul = state = -1;
                            }
                            else
                            {
                                this.ruo.hmk.WriteLiteral("\n            ");
                                // The child content delegate is cached in aaa's hml. The first run
                                // creates a lambda writing All books and stores it there, and
                                // later runs reuse that same delegate.
                                global::System.Func<global::System.Threading.Tasks.Task> __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruo.hml;
                                if (__tagHelperExecutionContext_RenderChildrenAsyncDelegate == null)
                                {
                                    __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruo.hml = async() => {
                                        this.ruo.hmk.WriteLiteral("All books");
                                    }
                                    ;
                                }
                                // StartTagAndEndTag with the cached delegate, so the option's text
                                // comes from that delegate when the content is rendered.
                                this.ruo.hmk.__tagHelperExecutionContext = this.ruo.hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d89970306", __tagHelperExecutionContext_RenderChildrenAsyncDelegate);
                                this.ruo.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = this.ruo.hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                                this.ruo.hmk.__tagHelperExecutionContext.Add(this.ruo.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                                // Value is taken from _13. During RunAsync, OptionTagHelper can
                                // add the selected attribute when this value matches a value
                                // chosen by an enclosing select tag helper.
                                this.ruo.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13.Value;
                                this.ruo.hmk.__tagHelperExecutionContext.AddTagHelperAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13);
                                // If RunAsync is still running, state 0 is stored and the method
                                // returns until rum resumes it.
                                awaiter = this.ruo.hmk.__tagHelperRunner.RunAsync(this.ruo.hmk.__tagHelperExecutionContext).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rul = state = 0;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.rum.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpw>(ref awaiter, ref machine);
                                    return;
                                }
                            }
                            awaiter.GetResult();
                            // When OptionTagHelper leaves the content unmodified, this runs the
                            // cached delegate, so All books becomes the option's text.
                            if (!this.ruo.hmk.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                awaiter = this.ruo.hmk.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    // Suspends in state 1 while the child content renders.
                                    this.rul = state = 1;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.rum.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpw>(ref awaiter, ref machine);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        // Writes the option, then End restores the enclosing context, which is the
                        // select this option sits in when one is open.
                        this.ruo.hmk.Write(this.ruo.hmk.__tagHelperExecutionContext.Output);
                        this.ruo.hmk.__tagHelperExecutionContext = this.ruo.hmk.__tagHelperScopeManager.End();
                        this.ruo.hmk.WriteLiteral("\n        ");
                    }
                    catch (global::System.Exception ex)
                    {
                        // A failure in any step ends in state -2 and faults rum's task.
                        this.rul = -2;
                        this.rum.SetException(ex);
                        return;
                    }
                    // Completion path: state -2 and SetResult.
                    this.rul = -2;
                    this.rum.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Renders a second All books option with deeper indentation. It uses the same value
            /// attribute _13 as bpw but its own cached delegate in hmn.
            /// </summary>
            internal sealed class bpy :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rut is the state, using the same values 0, 1 and -2 as the other option
                /// machines.
                /// </summary>
                public int rut;
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder ruu;
                /// <summary>
                /// ruv is the aaa instance that provides hmk and the delegate cache hmn.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa ruv;
                
                /// <summary>
                /// Holds the pending awaiter between a suspension and the following MoveNext.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
                
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    int state = this.rut;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        bpy machine;
                        // State 1: content rendering has finished, so writing and End follow.
                        if (state == 1)
                        {
                            awaiter = this.pendingAwaiter;
                            this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.rut = state = -1;
                            awaiter.GetResult();
                        }
                        else
                        {
                            // State 0: RunAsync has finished. Control falls through to GetResult.
                            if (state == 0)
                            {
                                awaiter = this.pendingAwaiter;
                                this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.rut = state = -1;
                            }
                            else
                            {
                                this.ruv.hmk.WriteLiteral("\n                    ");
                                // hmn is a separate cache from hml, so this option keeps its own
                                // delegate even though both write All books.
                                global::System.Func<global::System.Threading.Tasks.Task> __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruv.hmn;
                                if (__tagHelperExecutionContext_RenderChildrenAsyncDelegate == null)
                                {
                                    __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruv.hmn = async() => {
                                        this.ruv.hmk.WriteLiteral("All books");
                                    }
                                    ;
                                }
                                this.ruv.hmk.__tagHelperExecutionContext = this.ruv.hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d89996790", __tagHelperExecutionContext_RenderChildrenAsyncDelegate);
                                this.ruv.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = this.ruv.hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                                this.ruv.hmk.__tagHelperExecutionContext.Add(this.ruv.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                                // Because both options read _13.Value, the two All books options
                                // carry the same value.
                                this.ruv.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13.Value;
                                this.ruv.hmk.__tagHelperExecutionContext.AddTagHelperAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13);
                                // Runs OptionTagHelper. If that is not finished, the machine
                                // stores state 0 and returns.
                                awaiter = this.ruv.hmk.__tagHelperRunner.RunAsync(this.ruv.hmk.__tagHelperExecutionContext).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rut = state = 0;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.ruu.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpy>(ref awaiter, ref machine);
                                    return;
                                }
                            }
                            awaiter.GetResult();
                            // The cached delegate supplies All books only if the helper did not
                            // set the content.
                            if (!this.ruv.hmk.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                awaiter = this.ruv.hmk.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rut = state = 1;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.ruu.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpy>(ref awaiter, ref machine);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        // The output is written before End swaps the context back.
                        this.ruv.hmk.Write(this.ruv.hmk.__tagHelperExecutionContext.Output);
                        this.ruv.hmk.__tagHelperExecutionContext = this.ruv.hmk.__tagHelperScopeManager.End();
                        this.ruv.hmk.WriteLiteral("\n                ");
                    }
                    catch (global::System.Exception ex)
                    {
                        // Exceptions set state -2 and fault ruu.
                        this.rut = -2;
                        this.ruu.SetException(ex);
                        return;
                    }
                    // Completes ruu's task with state -2.
                    this.rut = -2;
                    this.ruu.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            /// <summary>
            /// Renders an option whose text is Start, with its delegate cached in hmp. Its Value
            /// still comes from _13, the same attribute as the All books options.
            /// </summary>
            internal sealed class bpz :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rux is the state: 0 while RunAsync is pending, 1 while SetOutputContentAsync is
                /// pending and -2 at the end.
                /// </summary>
                public int rux;
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder ruy;
                /// <summary>
                /// ruz is the aaa instance providing hmk and the cache field hmp.
                /// </summary>
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa ruz;
                
                /// <summary>
                /// Stores the awaiter only while suspended. It is cleared on resume.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
                
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    int state = this.rux;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        bpz machine;
                        // State 1: resumes after content rendering and moves on to writing the
                        // tag.
                        if (state == 1)
                        {
                            awaiter = this.pendingAwaiter;
                            this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.rux = state = -1;
                            awaiter.GetResult();
                        }
                        else
                        {
                            // State 0: resumes after RunAsync and falls through to GetResult.
                            if (state == 0)
                            {
                                awaiter = this.pendingAwaiter;
                                this.pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.rux = state = -1;
                            }
                            else
                            {
                                this.ruz.hmk.WriteLiteral("\n                    ");
                                // A delegate cached in hmp by an earlier run is reused; otherwise
                                // one is created and stored.
                                global::System.Func<global::System.Threading.Tasks.Task> __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruz.hmp;
                                if (__tagHelperExecutionContext_RenderChildrenAsyncDelegate == null)
                                {
                                    __tagHelperExecutionContext_RenderChildrenAsyncDelegate = this.ruz.hmp = async() => {
                                        // Start is only the option's visible text. The posted
                                        // value is _13's value.
                                        this.ruz.hmk.WriteLiteral("Start");
                                    }
                                    ;
                                }
                                this.ruz.hmk.__tagHelperExecutionContext = this.ruz.hmk.__tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "81efe279ca2cd0bf7ea6b63a5894cf9bd42ad1bb33a2f76c69ca71ceadb2d899100089", __tagHelperExecutionContext_RenderChildrenAsyncDelegate);
                                this.ruz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = this.ruz.hmk.CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                                this.ruz.hmk.__tagHelperExecutionContext.Add(this.ruz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                                this.ruz.hmk.__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13.Value;
                                this.ruz.hmk.__tagHelperExecutionContext.AddTagHelperAttribute(global::AspNetCoreGeneratedDocument.Views_Timeline_Index.__tagHelperAttribute_13);
                                // If RunAsync has not finished, the machine stores state 0 and
                                // returns to ruy.
                                awaiter = this.ruz.hmk.__tagHelperRunner.RunAsync(this.ruz.hmk.__tagHelperExecutionContext).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rux = state = 0;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.ruy.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpz>(ref awaiter, ref machine);
                                    return;
                                }
                            }
                            awaiter.GetResult();
                            // The Start text is rendered only if OptionTagHelper left the content
                            // unmodified.
                            if (!this.ruz.hmk.__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                awaiter = this.ruz.hmk.__tagHelperExecutionContext.SetOutputContentAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    this.rux = state = 1;
                                    this.pendingAwaiter = awaiter;
                                    machine = this;
                                    this.ruy.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, bpz>(ref awaiter, ref machine);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        // Writes the option, then End restores the enclosing scope.
                        this.ruz.hmk.Write(this.ruz.hmk.__tagHelperExecutionContext.Output);
                        this.ruz.hmk.__tagHelperExecutionContext = this.ruz.hmk.__tagHelperScopeManager.End();
                        this.ruz.hmk.WriteLiteral("\n                ");
                    }
                    catch (global::System.Exception ex)
                    {
                        // Any exception ends in state -2 and faults ruy's task.
                        this.rux = -2;
                        this.ruy.SetException(ex);
                        return;
                    }
                    // Success: state -2 and SetResult.
                    this.rux = -2;
                    this.ruy.SetResult();
                }
                
                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                }
            }
            
            internal sealed partial class bqa :
global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                /// <summary>
                /// rvb holds the state, rvc the builder and rvd the aaa instance, on the same
                /// pattern as the other machines.
                /// </summary>
                public int rvb;
                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder rvc;
                public global::AspNetCoreGeneratedDocument.Views_Timeline_Index.aaa rvd;
                
                /// <summary>
                /// rve is a TaskAwaiter slot, of the same type the other machines use for a pending
                /// await.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter rve;
                /// <summary>
                /// The constructor is empty, so each field keeps its default value: 0 for rvb and
                /// null for rvd.
                /// </summary>
                public bqa()
                {
                }
            }
        }
    }
}
#pragma warning restore 1591
