/// <summary>
/// State of the laboratory's wish research; the laboratory drops it (DestroyInstance) when it
/// closes. Its screen is UILab_ResearchWish.
/// </summary>
public class Lab_ResearchWishCtrl : SingletonTemplate<Lab_ResearchWishCtrl>
{
}
