using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

using Norvilio.Identity;
using Norvilio.Identity.Client;
using Norvilio.ObjectStorage;
using Norvilio.OneSite;

namespace Norvilio.OneSite.Components.Designer.Shared
{
    public partial class MediaSelect : ComponentBase
    {
        [Inject]
        private AuthState Auth { get; set; }
        [Inject]
        private ObjectStorageState State { get; set; }
        [Inject]
        private IStringLocalizer Localizer { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }
        [CascadingParameter]
        public RenderState RenderState { get; set; }

        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public OneSiteMediaLink Value { get; set; }
        [Parameter]
        public EventCallback<OneSiteMediaLink> ValueChanged { get; set; }

        [Parameter]
        public OssMediaType? MediaType { get; set; }
        [Parameter]
        public string Class { get; set; }

        private OssResource Media;
        private string Link;

        protected override void OnParametersSet()
        {
            Media = null;
            Link = null;

            if (Value?.Key != null)
            {
                Media = State.GetResources(Value.StorageType).FirstOrDefault(x => x.Content.Hash == Value.Key);
            }
            else if (Value?.ExternalUrl != null)
            {
                Link = Value.ExternalUrl;
            }
        }

        private Task Remove()
        {
            Media = null;
            Value = null;

            return ValueChanged.InvokeAsync(Value);
        }
    }
}
