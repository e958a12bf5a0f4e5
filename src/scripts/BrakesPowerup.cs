/// <summary>
/// Adds brakePowerInc to the shared brake supply, then runs the base power.
/// </summary>
public class BrakesPowerup : Powerup {
    public override void DoPower() {
        GameController.nBrake += GameController.me.brakePowerInc;
        base.DoPower();
    }
}
