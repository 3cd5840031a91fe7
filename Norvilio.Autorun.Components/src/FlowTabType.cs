/*
 * Lists the flow tab kinds. The Filter and Touch groups each pair a base value with Pending, Allow
 * and Deny variants, and with no explicit numbers the values follow declaration order from zero.
 */
namespace Norvilio.Autorun.Components;

public enum FlowTabType
{
    Search,
    SearchContact,
    SearchGroup,
    Intercept,
    FilterBusiness,
    FilterBusinessPending,
    FilterBusinessAllow,
    FilterBusinessDeny,
    FilterConsumer,
    FilterConsumerPending,
    FilterConsumerAllow,
    FilterConsumerDeny,
    FilterGroup,
    FilterGroupPending,
    FilterGroupAllow,
    FilterGroupDeny,
    Touch,
    TouchPending,
    TouchAllow,
    TouchDeny,
    Risk,
    AccountUsage,

}
