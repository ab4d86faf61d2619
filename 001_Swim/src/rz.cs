/// <summary>
/// A pair of values: the average purchase threshold and the offers possible from it.
/// </summary>
public class rz<T1, T2>
{
    public T1 averagePurchase;
    public T2 possibleOffers;

    public rz(T1 averagePurchase, T2 possibleOffers)
    {
        this.averagePurchase = averagePurchase;
        this.possibleOffers = possibleOffers;
    }
}
