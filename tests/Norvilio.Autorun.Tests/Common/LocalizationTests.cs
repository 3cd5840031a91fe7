using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Common;

public class LocalizationResource;

public class LocalizationTests
{
    [Fact]
    public void CompositeLocalizerRoutesByPrefixAndFallsBackToTheName()
    {
        var services = new ServiceCollection();
        services.AddLogging().AddCompositeLocalization();
        services.AddLocalizationResource("t", typeof(LocalizationResource));
        services.AddLocalizationResource("t", typeof(object));
        var provider = services.BuildServiceProvider();
        provider.UseStaticStringLocalizer();
        var localizer = StaticStringLocalizer.Localizer!;

        Assert.Equal("你好", localizer["t:hello"].Value);
        Assert.Equal("你好, 张三", localizer["t:greet", "张三"].Value);
        Assert.True(localizer["t:missing"].ResourceNotFound);
        Assert.Equal("x:hello", localizer["x:hello"].Value);
        Assert.Equal("hello", localizer["hello"].Value);
        Assert.Contains(localizer.GetAllStrings(false), x => x.Name == "t:hello" && x.Value == "你好");
    }
}
