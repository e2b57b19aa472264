/*
 * Static map entity: on initialize it only sets its id and render order.
 */
using UnityEngine;

public class Spikes : Entity {

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x100;
        setRenderOrder(11);
    }
}
