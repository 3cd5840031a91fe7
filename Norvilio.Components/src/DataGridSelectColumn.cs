using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Components;

/// <summary>
/// The check-box column of the app's data grids: FluentUI's select column under the name the
/// app's markup uses.
/// </summary>
public class DataGridSelectColumn<TGridItem> : SelectColumn<TGridItem>;
