/*
 * Holds an optional base address string, which stays null unless set.
 */
namespace Norvilio;

public class HttpClientOptions
{
    public string? BaseAddress { get; set; }
}
