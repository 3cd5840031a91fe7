/*
 * Lists the media folders bound to a business, with image and video counts taken by scanning each
 * folder when the list is built. Entries live in a set whose equality is the folder path ignoring
 * case. Adding folders saves each picked path to the business, then empties the set and rebuilds
 * it from the business's folders, so every folder is scanned again. Removing a folder deletes it
 * from the business first and then from the set.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Lantern;
using Lantern.DependencyInjection;
using Lantern.Update;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Media;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;

namespace Norvilio.Autorun.Components.Business
{
    public partial class MediaFolderView
    {
        [Parameter]
        public BusinessScope Business { get; set; }

        /// <summary>
        /// A second item with the same path, ignoring case, is rejected by Add and the first entry
        /// is kept.
        /// </summary>
        private HashSet<FolderItem> Folders = [];

        protected override void OnInitialized()
        {
            foreach (var item in Business.MediaFolders)
            {
                AddFolderCore(item);
            }
        }

        private void AddFolderCore(BusinessMediaFolder folder)
        {
            // Counts reflect the folder contents at scan time and are not updated until the list
            // is rebuilt.
            var mediaCount = folder.Scan();
            Folders.Add(new FolderItem
            {
                Id = folder.Id,
                Path = folder.Path,
                ImageCount = mediaCount.ImageCount,
                VideoCount = mediaCount.VideoCount,
            });
        }

        /// <summary>
        /// Binds a folder picked on the desktop to the business.
        /// </summary>
        private async Task AddFolder()
        {
            // The picker must run on the Avalonia UI thread, and the main window is cast to
            // TopLevel to reach its storage provider.
            var folders = await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(()
                => ((TopLevel)App.MainWindow).StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { AllowMultiple = true }));
            foreach (var path in folders.Select(x => x.Path.LocalPath))
            {
                await Business.AddMediaFolderAsync(path);
            }
            // Without clearing, existing entries would block re-adding equal items, so their
            // counts would stay stale.
            Folders.Clear();
            OnInitialized();
        }

        private async Task RemoveFolder(FolderItem folder)
        {
            await Business.RemoveMediaFolderAsync(folder.Id);
            // The set matches by path rather than Id.
            Folders.Remove(folder);
        }

        private void OpenFolder(string folder)
        {
            Shell.Open(folder);
        }

        private class FolderItem : IEquatable<FolderItem>
        {
            public long Id { get; set; }
            public required string Path { get; set; }
            public int ImageCount { get; set; }
            public int VideoCount { get; set; }

            /// <summary>
            /// Id and counts are ignored, so items for C:\Media and c:\media compare equal.
            /// </summary>
            public bool Equals(FolderItem? other)
            {
                return other is not null && string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase);
            }

            public override bool Equals(object? obj)
            {
                return obj is FolderItem other && Equals(other);
            }

            public override int GetHashCode()
            {
                // Uses the same case-insensitive comparer as Equals, so equal items always hash
                // alike.
                return Path is null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
            }
        }

    }
}
