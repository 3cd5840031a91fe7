/*
 * Shared context cascaded to the renderers. It carries the site, page, tenant and mode flags, and
 * it tracks the selected component. Its internal methods for select, move, add and remove only
 * raise events, so the actual change is left to whichever host subscribes to them.
 */
namespace Norvilio.OneSite.Components;

public class RenderState
{

    private int _id;

    /// <summary>
    /// 单个组件被选中
    /// </summary>
    public event Action? SelectedComponentChanged;
    public event Action<IOneSiteComponent>? OnComponentAdded;
    public event Action<IOneSiteComponent>? OnComponentRemoved;
    public event Action<IOneSiteComponent>? OnMoveUp;
    public event Action<IOneSiteComponent>? OnMoveDown;


    public required Site Site { get; init; }
    public required Page Page { get; init; }
    public required Guid TenantId { get; init; }
    public required bool DesignMode { get; set; }
    public required bool IsTemplate { get; set; }
    public string? Language { get; set; }

    /// <summary>
    /// The counter starts at 0 and increments after it is read, so the first call returns r0, then
    /// r1, and so on. The ids are unique only within this instance.
    /// </summary>
    public string NextId()
    {
        return $"r{_id++}";
    }


    /// <summary>
    /// 被元素选中
    /// </summary>
    public IOneSiteComponent? SelectedComponent { get; set; }

    internal void Select(IOneSiteComponent component)
    {
        SelectedComponent = component;
        // The selection is stored before the event fires, so handlers that read SelectedComponent
        // see the new value.
        SelectedComponentChanged?.Invoke();
    }

    internal void MoveUp(IOneSiteComponent component)
    {
        OnMoveUp?.Invoke(component);
    }

    internal void MoveDown(IOneSiteComponent component)
    {
        OnMoveDown?.Invoke(component);
    }

    internal void AddComponent(IOneSiteComponent component)
    {
        OnComponentAdded?.Invoke(component);
    }

    internal void RemoveComponent(IOneSiteComponent component)
    {
        OnComponentRemoved?.Invoke(component);
    }

    /// <summary>
    /// Outside design mode, both checks report no activity even when a component is still selected.
    /// GetDataDesign returns "active" for use as an attribute value.
    /// </summary>
    public bool IsActive(IOneSiteComponent component)
    {
        return this.DesignMode && this.SelectedComponent == component;
    }

    public string? GetDataDesign(IOneSiteComponent component)
    {
        return this.DesignMode && this.SelectedComponent == component ? "active" : null;
    }
}
