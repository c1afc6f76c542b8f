using Sfs2X.Entities.Data;
using Xunit;

public class CoreTests
{
    [Fact]
    public void CommandCarriesActorIdAndASequenceFixedPerCommandAndUniqueAcrossCommands()
    {
        var command = new Battle_UserPublicMessageCommand(7, "samura", "Nick", "hi");
        var other = new Battle_UserPublicMessageCommand(7, "samura", "Nick", "hi");

        // A fast-loop command is serialized twice (sent, and dispatched locally); both must carry
        // the sequence NetworkGate blocks, and the local copy must parse as the server's would.
        ISFSObject sent = command.ToSFS();
        ISFSObject local = command.ToSFS();
        Assert.NotSame(sent, local);
        Assert.Equal(command.SequenceHash, sent.GetUtfString("sequence"));
        Assert.Equal(command.SequenceHash, local.GetUtfString("sequence"));
        Assert.NotEqual(command.SequenceHash, other.SequenceHash);
        var received = new Battle_UserPublicMessageEvent(local);
        Assert.Equal(7, received.ActorId);
        Assert.Equal("hi", received.Message);
    }

    [Fact]
    public void BoughtGoldPackAddsItsAmountAndTravelsAsThePlainNumber()
    {
        var pack = new BillingProduct("gold_pack", BillingProductType.Consumable, 100);

        // ShopWindow.BillingPurchaseSuccess adds the pack to the cached balance this way.
        Assert.Equal(350, (int)((SafeInt)250 + pack.Amount));
        Assert.Equal("100", pack.Amount.ToString());
        var confirmed = new ConfirmBillingProductEvent(new ConfirmBillingProductCommand(7, pack).ToSFS());
        Assert.Equal(100, (int)confirmed.Product.Amount);
        Assert.Equal(BillingProductType.Consumable, confirmed.Product.ProductType);
    }
}
