/*
 * Tests for NetWorkObject's request and reply path. A request object comes from GetPacket, and its
 * wire-encoded reply is fed to RecvParser or sent back by the test server. The tests check the
 * code the callback receives and that an error reply clears the request. They also check that
 * visit data is rebuilt rather than merged, and that the waiting indicator opens on Send and
 * closes once replies or failures come back.
 */
using System.Linq;
using PD.Common;
using Xunit;
using static GameHost;

// The game runs on one thread: its singletons and request objects are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A reply reaches its request class through NetWorkObject (GetPacket, then RecvParser with the wire form).</summary>
public class NetworkTests
{
    /// <summary>
    /// Only the result code varies; the DAY_CHECK body is fixed, so one reply shape serves both
    /// success and error cases.
    /// </summary>
    static string DayCheckReply(int result)
    {
        return NetWorkObject.EncodePacket("{\"result\":" + result + ",\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_DAY_CHECK
            + ",\"time\":\"2020-05-06 07:08:09\",\"connectpackage_reward_index\":{},"
            + "\"attendance\":{\"is_success\":1,\"attendance_count\":3},\"kakao_info\":{\"friend_invite_count\":2}}");
    }

    [Fact]
    public void ErrorResultRunsHandlingErrorThenCallback()
    {
        // Starts at Network_Fail, which differs from the expected code, so the assert passes only
        // if the callback ran with the reply's code.
        ErrorCode got = ErrorCode.Network_Fail;
        NetWork_Base request = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, c => got = c);
        // The packet is given a field so the assert below can show that the error reply emptied
        // it.
        request.packet.Add(packet_string.time, 1);

        Singleton<NetWorkObject>.instance.RecvParser(DayCheckReply((int)ErrorCode.ERROR_Not_Enough_Crystal), false);

        Assert.Equal(ErrorCode.ERROR_Not_Enough_Crystal, got);
        Assert.Empty(request.packet);
        Assert.Null(request.netCallback);
    }

    [Fact]
    public void AVisitToAPlayerWithNoItemsKeepsNoneOfTheEarlierVisitsItems()
    {
        NetWork_Visit_User visit = (NetWork_Visit_User)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_VISIT_USER);
        Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_VISIT_USER
            + ",\"user_info\":{\"AccountInfo\":{\"user_seq\":2002},\"item_list\":[{\"item_seq\":301,\"item_index\":11011}],\"hero_list\":[]}}"), false);
        // The first visit's item 301 is present, so an empty Items after the second reply shows it
        // was cleared, not left over.
        Assert.True(visit.VisitInfo.Items.ContainsKey(301));

        Reply(PacketCode.COMM_PROTOCOL_VISIT_USER);   // Rival (2001): two heroes, no items

        Assert.Empty(visit.VisitInfo.Items);
        // The hero's item dictionary is the very same instance as the visit's Items, not a copy.
        Assert.Same(visit.VisitInfo.Items, visit.VisitInfo.Heroes[201].DicItems);
    }

    [Fact]
    public void ASentRequestOpensTheWaitingIndicatorWithItsWaitTime_ATapMeanwhileIsRefused_TheReplyClosesIt()
    {
        Lobby();
        MainLobbyController.mc.OpenMenu(eUI.UI_HERO);
        Frames(30);
        UIHeroMngMain main = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
        // An active hero other than the selected one, so a tap that got through would change
        // SelectedHeroInfo.
        UIHeroInfo other = main.HeroListBottom.uiHeroItems.First(i => i.gameObject.activeSelf && i.hInfo != null && i.hInfo != main.SelectedHeroInfo);
        ErrorCode got = ErrorCode.Network_Fail;
        ((NetWork_DayCheck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, c => got = c, 5f)).Send();

        WaitingIndicator indicator = Singleton_AssetUI<WaitingIndicator>.instance;
        Assert.True(WaitingIndicator.PlayIndicator && indicator.gameObject.activeSelf);
        Assert.False(indicator.SpLoading.gameObject.activeSelf);   // the spinner waits out the 5 s passed
        other.SendMessage("OnClick");
        Assert.NotSame(other.hInfo, main.SelectedHeroInfo);

        // The callback changing got marks the reply's arrival; the following frame lets the
        // indicator close before it is checked.
        WaitFor(() => got != ErrorCode.Network_Fail);
        Frames(1);
        Assert.False(WaitingIndicator.PlayIndicator || indicator.gameObject.activeSelf);
        other.SendMessage("OnClick");
        Assert.Same(other.hInfo, main.SelectedHeroInfo);
    }

    [Fact]
    public void TheSameRequestSentAgainBeforeItsReplyIsSent_AndTheRepliesCloseTheWaitingIndicator()
    {
        Lobby();
        int sent = Singleton<NetWorkObject>.instance.PacketNum;
        NetWork_DayCheck request = (NetWork_DayCheck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, null, 5f);
        request.Send();
        request.Send();   // a retry before the first reply

        // Both sends count: PacketNum rises by two, and the indicator must close only after both
        // replies are settled.
        Assert.Equal(sent + 2, Singleton<NetWorkObject>.instance.PacketNum);
        Settle();
        Frames(1);
        Assert.False(WaitingIndicator.PlayIndicator || Singleton_AssetUI<WaitingIndicator>.instance.gameObject.activeSelf);
    }

    [Fact]
    public void AFailedRequest_ClosesTheWaitingIndicator_AndItsMessageReadsAsWords()
    {
        Lobby();
        // A replies folder whose DAY_CHECK file is not JSON, used through Replies("notjson"); the
        // finally block deletes it even if the wait throws.
        string dir = System.IO.Path.Combine(System.AppContext.BaseDirectory, "replies-notjson");
        System.IO.Directory.CreateDirectory(dir);
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, PacketCode.COMM_PROTOCOL_DAY_CHECK + ".json"), "not JSON");
        try
        {
            using (new Replies("notjson"))   // the server fails on the reply file and answers 404
            {
                ((NetWork_DayCheck)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_DAY_CHECK, null, 5f)).Send();
                WaitFor(() => Message() != null);
            }
        }
        finally
        {
            System.IO.Directory.Delete(dir, true);
        }
        Frames(1);
        Assert.False(WaitingIndicator.PlayIndicator || Singleton_AssetUI<WaitingIndicator>.instance.gameObject.activeSelf);
        // The failure shows a readable sentence rather than a raw error code.
        Assert.Equal("The network connection failed. Please try again.", Message());
    }
}
