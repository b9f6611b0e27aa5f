/// <summary>
/// Overseas platform features: Facebook sharing, Google Play achievements, the store review prompt
/// and the billing language. No overseas platform SDK runs in this build, so there is nothing for
/// these calls to open or set.
/// </summary>
public class AbroadService : IPlatformService
{
    public void InitFacebookShare()
    {
    }

    public void ShareFacebookLocalImage(string url)
    {
    }

    public void UnLockGoogleAward(string googleId)
    {
    }

    public void OnShowAchievements()
    {
    }

    public void OnShowReview()
    {
    }

    public void SetBillingLanguage(string language)
    {
    }
}
