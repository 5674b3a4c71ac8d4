// Stands in for XNA 3.1's GamerServicesComponent (Microsoft.Xna.Framework.GamerServices). Not Microsoft's code.
// Gamer services here answer at once, so the component only keeps the game (its graphics device
// draws the gamer pictures).
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        internal static Game Current { get; private set; }

        public GamerServicesComponent(Game game) : base(game) { Current = game; }
    }
}
