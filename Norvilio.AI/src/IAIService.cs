/*
 * Declares the contract for the library's AI operations. Each one returns its result wrapped in
 * ValueResult, except keyword generation and streaming translation, which yield updates as async
 * sequences.
 */
using Microsoft.Extensions.AI;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.AI
{
	/// <summary>
	/// Stored as a byte; B2C is 0, so an uninitialized value reads as B2C.
	/// </summary>
	public enum BusinessMode : byte
	{
		B2C = 0, B2B = 1
	}
	public interface IAIService
	{
		/// <summary>
		/// The first three operations require an explicit cancellation token; the rest default to
		/// none.
		/// </summary>
		Task<ValueResult<string>> OptimizeBusinessDescriptionAsync(BusinessDescriptionOptimizeRequest request, CancellationToken cancellationToken);
		IAsyncEnumerable<KeywordUpdate> GenerateSearchTermsAsync(BusinessExtractRequest request, CancellationToken cancellationToken);
		Task<ValueResult<HashSet<string>>> GenerateBusinessTagsAsync(BusinessExtractRequest request, CancellationToken cancellationToken);
		Task<ValueResult<string>> TranslateAsync(TranslateRequest request, CancellationToken cancellationToken = default);
		IAsyncEnumerable<AIChatCompletionUpdate> TranslateStreamingAsync(TranslateRequest request, CancellationToken cancellationToken = default);
		Task<ValueResult<string>> LanguageDetectAsync(LanguageDetectRequest request, CancellationToken cancellationToken = default);
		Task<ValueResult<int>> BloggerMatchAsync(BloggerMatchRequest request, CancellationToken cancellationToken = default);
		Task<ValueResult<GroupMatchResult>> GroupMatchAsync(GroupMatchRequest request, CancellationToken cancellationToken = default);
		Task<ValueResult<string>> BloggerRegionRecognizeAsync(BloggerRegionRecognizeRequest request, CancellationToken cancellationToken = default);
	}
}
