using                          UnityEngine;


// Contains methods for rounding up money (and physical resource) amounts.
public static class MoneyUtils
{
    // Rounds up amount given to a value that is cleaner/rounder, yet still sizeable
    // to the value of the amount given.
    // The way this works is divide and multiple. So for example smaller amount gets
    // rounded up to nearest 50, while huge amounts get rounded up to a multiply of
    // 5 thousand.
    public static int RoundUp(int amount)
    {
        // Negative amounts are clamped to 0, which returns 0.
        amount = Mathf.Max(0, amount);
        int roundTo = GetMoneyRoundValuePerAmount(amount);
        // Example: 1234 uses step 100, and ceil(12.34) = 13 gives 1300.
        return (int) (roundTo * Mathf.Ceil(amount / (float) (roundTo)));
    }
    public static int RoundUp(int amount, int roundTo)
    {
        amount = Mathf.Max(0, amount);
        return (int) (roundTo * Mathf.Ceil(amount / (float) (roundTo)));
    }



    private static int GetMoneyRoundValuePerAmount(int amount)
    {
        // The comparisons are strict, so exactly 1000 still rounds to 50 and exactly 100000 to
        // 1000.
        if (amount > 100000) {
            return 5000;
        }
        if (amount > 10000) { // 10k - 100k
            return 1000;
        }
        if (amount > 1000) { // 1k - 10k
            return 100;
        }

        // Default rounding ( 0.0k < x < 1.0k )
        return 50;
    }
}
