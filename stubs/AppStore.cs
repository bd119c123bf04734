// Stand-in for the app store's billing (global static AppStore), used for the no-ads purchase;
// the store can't be had here. Every purchase answers unpaid unless a test's own call sets
// PaidAnswerForTests. Payments are not rebuilt: no key is made and nothing is passed on.
public static class AppStore
{
    public static bool PaidAnswerForTests;

    public static string LastProductAsked { get; private set; }

    public static bool Purchase(string productId)
    {
        LastProductAsked = productId;
        return PaidAnswerForTests;
    }
}
