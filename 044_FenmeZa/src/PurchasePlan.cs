namespace FenmeZa
{
    /// <summary>
    /// A plan that the account can buy, as the server's reply describes it.
    /// </summary>
    public class PurchasePlan
    {
    }
}
