using Xunit;
using System.ComponentModel;
using Norvilio.OneSite;
using Norvilio.OneSite.Contents;
using SourceGeneration.ChangeTracking;

namespace Norvilio.Autorun.Tests;

public class ChangeTrackingTests
{
    [Fact]
    public void OneSiteContentEditCascadesUntilAccepted()
    {
        var item = new LogoItem();
        var content = new LogoCloudContent();
        content.Items.Add(item);
        var section = new Section();
        section.Contents.Add(content);
        section.AcceptChanges();

        content.ColSpan = 6;
        Assert.True(((ICascadingChangeTracking)content).IsBaseChanged);
        section.AcceptChanges();
        Assert.False(((IChangeTracking)content).IsChanged);

        item.Link = new OneSiteMediaLink { ExternalUrl = "https://logo.example/a.png" };
        Assert.False(((ICascadingChangeTracking)content).IsBaseChanged);
        Assert.True(((ICascadingChangeTracking)section).IsCascadingChanged);

        section.AcceptChanges();
        Assert.False(((IChangeTracking)content.Items).IsChanged);
        Assert.False(((IChangeTracking)item).IsChanged);
    }
}
