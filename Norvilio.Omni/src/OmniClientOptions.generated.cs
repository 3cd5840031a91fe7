/*
 * Settings the client registration reads; the retry delay defaults to fifteen seconds.
 */
namespace Norvilio.Omni
{
    public class OmniClientOptions
    {
        public string BaseAddress { get; set; }
        public int RetryDelaySeconds { get; set; } = 15;
    }
}
