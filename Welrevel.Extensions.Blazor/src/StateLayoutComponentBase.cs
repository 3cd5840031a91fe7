using Microsoft.AspNetCore.Components;

namespace Welrevel.Extensions.Blazor;

/// <summary>A layout that re-renders when the change-tracked state it watches accepts changes.</summary>
public abstract class StateLayoutComponentBase : StateComponentBase
{
    /// <summary>The content the layout renders around.</summary>
    [Parameter] public RenderFragment? Body { get; set; }
}
