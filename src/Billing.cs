/// <summary>
/// Plain data holder with serializable fields for one billing setup.
/// </summary>
[System.Serializable]
public class Billing
{
    public float BillingDuration;
    public float BillingBonusMultiplier;
    public float BillingPrice;
}
