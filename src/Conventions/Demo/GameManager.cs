/*
 * Offers a public static Instance field, not assigned here, and a StartGame method.
 */
namespace Conventions.Demo
{
    public class GameManager
    {
        public static GameManager Instance;

        public void StartGame()
        {
        }
    }
}
