/// <summary>
/// State of the laboratory's wish research; the laboratory drops it (DestroyInstance) when it
/// closes. Its screen (UILab_ResearchWish) is not part of the build yet.
/// </summary>
public class Lab_ResearchWishCtrl : SingletonTemplate<Lab_ResearchWishCtrl>
{
}
