/*
 * Checks that MessageEncoding turns a SocketModel into a byte frame and that Read restores it:
 * type, area and command keep their values, and each payload kind (DTOs, strings, numbers,
 * booleans, enums, null) comes back equal. A stream that is cut short or empty reads as null.
 */
using System.IO;
using GameProtocol.dto;
using GameProtocol.dto.charge;
using GameProtocol.dto.fight;
using GameProtocol.OpCode;
using NetFrame.auto;
using Xunit;

public class CodecTests
{
    static object RoundTrip(object message)
    {
        // Encodes to bytes, then reads from a fresh stream. The header values 4, 11 and 18 are
        // checked on the way back.
        SocketModel model = MessageEncoding.Read(new MemoryStream(MessageEncoding.Encode(new SocketModel(4, 11, 18, message))));
        Assert.Equal((4, 11, 18), (model.type, model.area, model.command));
        return model.message;
    }

    [Fact]
    public void EveryKindOfPayloadSurvivesTheFrameCodec()
    {
        AccountInfoDTO account = (AccountInfoDTO)RoundTrip(new AccountInfoDTO { uid = "u1", name = "快乐的 小明 王", headid = 3, login_status = LOGIN_CODE_SRES.PWD_ERROR });
        Assert.Equal(("u1", "快乐的 小明 王", 3, LOGIN_CODE_SRES.PWD_ERROR), (account.uid, account.name, account.headid, account.login_status));
        RecvResultDTO result = (RecvResultDTO)RoundTrip(new RecvResultDTO { gameResult = -1, isUpgrade = true, totalLeftGold = 975 });
        Assert.Equal((-1, true, 975), (result.gameResult, result.isUpgrade, result.totalLeftGold));
        Assert.Equal(7u, ((OwnedPropsDTO)RoundTrip(new OwnedPropsDTO { eggCount = 7 })).eggCount);
        Assert.Equal(12, ((PromotionEntity)RoundTrip(new PromotionEntity { zsCharge = 12 })).zsCharge);
        Assert.True(((AnswerDTO)RoundTrip(new AnswerDTO { isLastProblem = true })).isLastProblem);
        Assert.Equal("{\"title\":\"题\"}", RoundTrip("{\"title\":\"题\"}"));
        Assert.Equal(42, RoundTrip(42));
        Assert.Equal(true, RoundTrip(true));
        Assert.Equal(BEFORE_GAME_SELECTED_PROP_TYPE.EXP_30, RoundTrip(BEFORE_GAME_SELECTED_PROP_TYPE.EXP_30));
        Assert.Null(RoundTrip(null));
    }

    [Fact]
    public void AClosedStreamEndsReading()
    {
        byte[] frame = MessageEncoding.Encode(new SocketModel(1, 0, 5, null));
        // Drops the last byte, so Read hits the end in the middle of a frame.
        MemoryStream cut = new MemoryStream(frame, 0, frame.Length - 1);
        Assert.Null(MessageEncoding.Read(cut));
        Assert.Null(MessageEncoding.Read(new MemoryStream()));
    }
}
