/*
 * Holds one saved quick-reply text bound to an OmniState, and deletion is routed through that
 * state.
 */
using SourceGeneration.ChangeTracking;

namespace Norvilio.Omni;

[ChangeTracking(false)]
public partial class OmniQuickReply
{
    private OmniState _account;

    public OmniQuickReply(OmniState state)
    {
        _account = state;
    }

    public long Id { get; init; }

    private string _text = default!;
    public string Text
    {
        get { return _text; }
        internal set
        {
            // Notifies only on a real change, compared by ordinal string equality, so assigning
            // the same text raises nothing.
            if (!EqualityComparer<string>.Default.Equals(_text, value))
            {
                _text = value;
                NotifyChanged();
            }
        }
    }

    public Task DeleteAsync()
    {
        return _account.DeleteQuickReplyAsync(this);
    }
}
