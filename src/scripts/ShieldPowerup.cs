/// <summary>
/// Flashes the shield colour and adds one shield to the shared count.
/// </summary>
public class ShieldPowerup : Powerup {
    public override void DoPower() {
        FlashPlane.Flash(FlashEvent.USED_SHIELD);
        GameController.nShields ++;
        base.DoPower();
    }
}
