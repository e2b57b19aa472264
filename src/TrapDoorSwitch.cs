/*
 * Passive physics-layer marker for a trap door's switch cell, drawn at sorting order 300.
 */
using UnityEngine;

public class TrapDoorSwitch : Entity {

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x4000;
        layer = MapController.PHYSICS_LAYER;

        m_renderer.sortingOrder = 300;
    }
}
