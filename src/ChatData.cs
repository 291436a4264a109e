/// <summary>
/// The chat text kept across chat windows: normal chat paragraphs and shout paragraphs, each with
/// its wrapped lines and the clickable parts (colliders) in it.
/// </summary>
public static class ChatData
{
    public class Paragraph
    {
        public string text;
        public string color;   // NGUI colour code put before each shown line, e.g. "[ffffff]"
        public string[] lines;
        public ChatColliderData[] colliderDatas;
        public UIChatCollider[] uiColliders;
    }

    public static BetterList<Paragraph> mParagraphs = new BetterList<Paragraph>();
    public static BetterList<Paragraph> mParagraphShout = new BetterList<Paragraph>();

    public static void Clear()
    {
        mParagraphs.Clear();
        mParagraphShout.Clear();
    }
}
