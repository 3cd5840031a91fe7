using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Recognition
{
    public interface IFaceRecognizer
    {
        Task<FaceRecognizeResult> RecognizeAsync(FaceRecognizeRequest request, CancellationToken cancellationToken = default);

        Task<FaceRecognizeResult> RecognizeAsync(string faceUrl, CancellationToken cancellationToken = default);
    }

    public interface ISpeechRecognizer
    {
        Task<string?> GetRecordAsync(string hash, CancellationToken cancellationToken = default);

        Task<SpeechRecognizeResult> RecognizeAsync(SpeechRecognizeRequest request, CancellationToken cancellationToken = default);
    }

    public class FaceRecognizeRequest
    {
        /// <summary>
        /// base64 编码的图片
        /// </summary>
        public required string Image { get; init; }
    }

    /// <summary>
    /// 头像中的人脸：性别与年龄，无人脸时为空
    /// </summary>
    public class FaceRecognizeResult
    {
        public Norvilio.SocialSdk.Gender? Gender { get; set; }

        public int? Age { get; set; }
    }

    public class SpeechRecognizeRequest;

    public class SpeechRecognizeResult;
}
