// Stand-in for the Tapjoy offer wall (a billing service, not its code): it answers 0 points; only a test's own call gives any.
using System;

public class TapJoyCode
{
    // The player's points on the offer wall's server.
    public static int balance;
    public int tapPoints;

    public void getPoints() { tapPoints = balance; }
    public void Polling() { tapPoints = balance; }
    public void spendPoints(int points) { balance -= points; tapPoints = balance; }
    public void showOffers() { Console.WriteLine("Tapjoy offer wall"); }
}
