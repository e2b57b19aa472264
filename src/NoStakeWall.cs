/*
 * An entity whose id is set to NO_STAKE_WALL when initialized.
 */
using UnityEngine;

public class NoStakeWall : Entity
{
    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = NO_STAKE_WALL;
    }
}
