using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// Does an account's jobs on one platform by driving the account's browser page.
/// </summary>
public interface ISocialSimulator
{
    /// <summary>
    /// Signs in with the context's credential unless already signed in; returns the signed-in
    /// user, or null when signing in failed.
    /// </summary>
    Task<UnofficialUserInfo?> LoginAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The user signed in now, or null when signed out; does not sign in.
    /// </summary>
    Task<UnofficialUserInfo?> GetLoginUserAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Grants the platform's API access to the app from the signed-in page.
    /// </summary>
    Task AuthorizeApiAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Changes the profile; a null value is left as it is.
    /// </summary>
    Task UpdateProfileAsync(string? fullname, string? firstName, string? lastName, string? bio,
        CancellationToken cancellationToken);

    /// <summary>
    /// Sets the avatar from the file, or a generated one (by the tags) when there is no file.
    /// </summary>
    Task UpdateAvatarAsync(string? filename, IReadOnlySet<string>? tags, CancellationToken cancellationToken);

    /// <summary>
    /// Publishes a post of the text and the media files (read now) as the signed-in user; the
    /// comments are turned off where the platform allows it.
    /// </summary>
    Task PublishPostAsync(string? text, IReadOnlyList<string> files, bool disableComment, CancellationToken cancellationToken);
}
