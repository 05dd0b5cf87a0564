/*
 * Renders a character's page in a fixed order. The title goes into ViewData, the _Details partial
 * writes the body, and then each starting state and the blank new one go through
 * WriteInitialRelationshipFormAsync, which wraps the fields in a post form with an antiforgery
 * token. Every form gets its own iu and iv pair. The pair's iu.efa points back at this page, so
 * the option writers iw to iz can write into the page's output. No state carries over from one
 * form to the next.
 */
#pragma warning disable 1591, 8981
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Views_Characters_Details), @"mvc.1.0.view", @"/Views/Characters/Details.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::PlotLine.ViewModels;

    #nullable disable
    /// <summary>
    /// The rest of the compiled character page: the page heading and the profile, appearance,
    /// knowledge and relationship sections come from the _Details partial; the initial-relationship
    /// forms (one for each starting state, one for a new one) are written here around
    /// iv.WriteInitialRelationshipFieldsAsync.
    /// </summary>
    internal sealed partial class Views_Characters_Details
    {
        /// <summary>
        /// An empty value attribute in double quotes. Because it is static readonly, one instance
        /// serves every render of this page.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_21 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// One runner, created together with this page instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the property below. It stays null until a tag helper first needs a
        /// scope.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and then reused. The manager is bound to this page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope, so tag helper content is
        /// buffered in the page's own writing scopes rather than written straight to the output.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;

        /// <summary>
        /// Carries this page (efa) and the relationship being edited. iv reaches both through efc,
        /// and the option writers reach the page through iv.
        /// </summary>
        private sealed class iu
        {
            internal Views_Characters_Details efa;
            internal InitialRelationshipEditViewModel relationship;
        }

        private sealed partial class iv
        {
            internal iu efc;
            /// <summary>
            /// initialSourceId and initialRelatedId are the two character IDs the form starts with,
            /// as passed to WriteInitialRelationshipFormAsync.
            /// </summary>
            internal int initialSourceId;
            internal int initialRelatedId;
        }

        // The option closures: each writes its option's text as the option's content.
        private sealed class iw
        {
            internal iv efg;
            internal SelectListItem option;
            /// <summary>
            /// Writes option.Text through the page's Write, which HTML-encodes it. The method has
            /// no await, so its task is already complete when it returns.
            /// </summary>
            internal async Task efh() => efg.efc.efa.Write(option.Text);
        }

        private sealed class ix
        {
            internal iv efi;
            internal SelectListItem option;
            /// <summary>
            /// Same as iw.efh, but reaches the page through efi.
            /// </summary>
            internal async Task efj() => efi.efc.efa.Write(option.Text);
        }

        private sealed class iy
        {
            internal iv efk;
            internal SelectListItem option;
            internal async Task efl() => efk.efc.efa.Write(option.Text);
        }

        private sealed class iz
        {
            internal iv efm;
            internal SelectListItem option;
            internal async Task efn() => efm.efc.efa.Write(option.Text);
        }

        #pragma warning disable 1998
        /// <summary>
        /// Sets the title from the character's name and lets _Details write the profile with the
        /// same model. It then writes one form per starting state and a last form for a new one,
        /// all inside one section element. Each await finishes writing before the next literal, so
        /// the output order is the order of the statements.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            ViewData["Title"] = Model.Character.CharacterName;
            // PartialAsync returns the partial's whole output, which Write adds as HTML content
            // without encoding it again.
            Write(await Html.PartialAsync("_Details", Model));
            WriteLiteral("\n<section>\n    <h2>Starting states</h2>\n");
            // A starting state is edited from the side of its character A, whichever character this
            // page shows.
            foreach (var initial in Model.InitialRelationships)
            {
                WriteLiteral("    <h3>");
                // The names go through Write and are HTML-encoded; the literals around them are
                // written unchanged.
                Write(initial.CharacterAName);
                WriteLiteral(" and ");
                Write(initial.CharacterBName);
                WriteLiteral("</h3>\n");
                // A fresh edit model is filled field by field from the listed state, so each form
                // starts from the stored values. CharacterAID and CharacterBID are passed as
                // separate arguments and are not set on the model.
                await WriteInitialRelationshipFormAsync(new InitialRelationshipEditViewModel
                {
                    CharacterRelationshipID = initial.CharacterRelationshipID,
                    RelationshipTypeID = initial.RelationshipTypeID,
                    InitialBookID = initial.InitialBookID,
                    InitialRelationshipStateID = initial.InitialRelationshipStateID,
                    InitialIntensity = initial.InitialIntensity,
                    IsReciprocal = initial.IsReciprocal,
                    ReaderInitiallyKnows = initial.ReaderInitiallyKnows,
                    Notes = initial.Notes
                }, initial.CharacterAID, initial.CharacterBID);
            }
            WriteLiteral("    <h3>New starting state</h3>\n");
            // The blank form starts with this page's character as the source and
            // NewInitialRelationship's RelatedCharacterID as the other side.
            // NewInitialRelationship must not be null here, or reading RelatedCharacterID throws.
            await WriteInitialRelationshipFormAsync(Model.NewInitialRelationship, Model.Character.CharacterID, Model.NewInitialRelationship.RelatedCharacterID);
            WriteLiteral("</section>\n");
        }
        #pragma warning restore 1998

        /// <summary>
        /// Writes one complete form: the opening tag with its action, the antiforgery token, the
        /// fields, then the closing tag. The output depends only on relationship and the two IDs,
        /// which is why both the stored states and the new one can share it.
        /// </summary>
        private async Task WriteInitialRelationshipFormAsync(InitialRelationshipEditViewModel relationship, int initialSourceId, int initialRelatedId)
        {
            WriteLiteral("    <form method=\"post\" class=\"row g-2\"");
            // The action is written as a single attribute value with isLiteral false, so the URL
            // from Url.Action is HTML-encoded inside the quotes.
            BeginWriteAttribute("action", " action=\"", 0, "\"", 0, 1);
            WriteAttributeValue("", 0, Url.Action("SaveInitialRelationship", "Characters"), 0, 0, false);
            EndWriteAttribute();
            WriteLiteral(">\n");
            // A hidden antiforgery field, so the post can pass antiforgery validation on an action
            // that checks for it.
            Write(Html.AntiForgeryToken());
            // A new iu and iv are built for every form, so IDs and relationships never leak
            // between forms. efa = this is how the nested writers reach this page's output.
            await new iv { efc = new iu { efa = this, relationship = relationship }, initialSourceId = initialSourceId, initialRelatedId = initialRelatedId }.WriteInitialRelationshipFieldsAsync();
            WriteLiteral("\n    </form>\n");
        }

        /// <summary>
        /// Each RazorInject property is set by the page activator before ExecuteAsync runs, so they
        /// are not usable any earlier than that.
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
        /// Typed to CharacterDetailViewModel like Model, so PartialAsync and AntiForgeryToken work
        /// with this page's context.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<CharacterDetailViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591, 8981
