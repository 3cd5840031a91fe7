/*
 * Defines the request bodies for verification-code sign-in, sign-up and token issuance. The first
 * two are checked by DataAnnotations attributes that reuse AuthRegex patterns and messages, while
 * AuthTokenRequest maps snake_case JSON names and carries no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Norvilio.Identity;

public class AuthCodeSignInRequest
{
    /// <summary>
    /// Both attributes are needed: Required rejects null, empty or whitespace values, while
    /// RegularExpression treats null or empty as valid.
    /// </summary>
    [Required(ErrorMessage = AuthRegex.ErrorForEmailOrChinaPhoneNumber)]
    [RegularExpression(AuthRegex.EmailOrChinaPhoneNumber, ErrorMessage = AuthRegex.ErrorForEmailOrChinaPhoneNumber)]
    public string UserName { get; set; }
    [RegularExpression(AuthRegex.VerificationCode, ErrorMessage = AuthRegex.ErrorForVerificationCode)]
    [Required(ErrorMessage = "请输入验证码")]
    public string VerificationCode { get; set; }
    public string ReturnUrl { get; set; }
}

public class AuthSignUpRequest
{
    [Required(ErrorMessage = AuthRegex.ErrorForEmailOrChinaPhoneNumber)]
    [RegularExpression(AuthRegex.EmailOrChinaPhoneNumber, ErrorMessage = AuthRegex.ErrorForEmailOrChinaPhoneNumber)]
    public string UserName { get; set; }
    [Required(ErrorMessage = "请输入密码")]
    [RegularExpression(AuthRegex.Password, ErrorMessage = AuthRegex.ErrorForPassword)]
    public string Password { get; set; }
    [RegularExpression(AuthRegex.VerificationCode, ErrorMessage = AuthRegex.ErrorForVerificationCode)]
    [Required(ErrorMessage = "请输入验证码")]
    public string VerificationCode { get; set; }
    public string NickName { get; set; }
    public string ReturnUrl { get; set; }

    public string ShareCode { get; set; }
    public Guid? AgentId { get; set; }
}


public class AuthTokenRequest
{
    [JsonPropertyName("grant_type")]
    public string GrantType { get; set; }
    /// <summary>
    /// AppId and DeviceId are nullable, so fields missing from the JSON deserialize to null rather
    /// than 0 or Guid.Empty.
    /// </summary>
    [JsonPropertyName("app_id")]
    public long? AppId { get; set; }
    [JsonPropertyName("device_id")]
    public Guid? DeviceId { get; set; }
    [JsonPropertyName("device_info")]
    public string DeviceInfo { get; set; }
    [JsonPropertyName("username")]
    public string UserName { get; set; }
    [JsonPropertyName("password")]
    public string Password { get; set; }
}
