/// <summary>
/// Kind of a real-money product; it travels by name in ConfirmBillingProductCommand.
/// </summary>
public enum BillingProductType
{
    Consumable,
    NonConsumable,
}
