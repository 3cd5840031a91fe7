using Welrevel.Results;

namespace Norvilio.Autorun.Tests.Common;

public class ResultTests
{
    [Fact]
    public void ChainStopsAtTheFirstError()
    {
        Result<string> ok = Result<string>.Ok;
        var value = ok.Map(() => 2).AndThen(x => (Result<int, string>)(x * 10)).Map(x => x + 1);
        Assert.Equal("21", value.Match(x => x.ToString(), e => e));

        Result<string> failed = "boom";
        var called = false;
        var error = failed.Map(() => { called = true; return 2; }).AndThen(x => Result<int, string>.Ok(x));
        Assert.False(called);
        Assert.False(error.IsOk);
        Assert.Equal("boom", error.Match(x => x.ToString(), e => e));
        Assert.Equal("late", ok.AndThen(() => Result<int, string>.Err("late")).Error);
    }
}
