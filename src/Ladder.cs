using UnityEngine;

/*
 *  Ladder
 * 
 *  A wall for which the player can climb up
 * 
 */
public class Ladder : TiledWall
{
    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        // Inherits all TiledWall behaviour; only the id differs.
        id = 2;
    }
}
