/*
 * Stand-in for Piccolo.NET's PLayer: a node that groups the nodes a camera shows. It adds nothing
 * to PNode; a camera paints its layers in order and picks from the last one down.
 */
namespace UMD.HCIL.Piccolo
{
    public class PLayer : PNode
    {
    }
}
