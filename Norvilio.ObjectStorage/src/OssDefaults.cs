namespace Norvilio.ObjectStorage;

/// <summary>
/// 오브젝트 스토리지 관련 기본값을 정의합니다.
/// </summary>
public static class OssDefaults
{
    /// <summary>
    /// 동영상 파일 업로드 최대 용량
    /// </summary>
    public const long FileUploadMaxVideoSize = 200L * 1024L * 1024L;
    /// <summary>
    /// 이미지 파일 업로드 최대 용량
    /// </summary>
    public const long FileUploadMaxImageSize = 8L * 1024L * 1024L;
    /// <summary>
    /// 리소스 최대 갯수
    /// </summary>
    public const long MaxResourceCount = 100;
    /// <summary>
    /// 리소스 최대 용량 (MB)
    /// </summary>
    public const long MaxResourceTotalSize = 1024;
}
