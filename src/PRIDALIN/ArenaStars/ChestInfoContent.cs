/*
 * Holds the chest data, callbacks and purchase-button flag that a chest info popup is given.
 */
namespace PRIDALIN.ArenaStars
{
    public class ChestInfoContent
    {
        public ChestInst inst;
        public ChestDef def;
        public System.Action onPurchaseClick;
        public System.Action closeCallback;
        public bool showPurchaseButton = true;
    }
}
