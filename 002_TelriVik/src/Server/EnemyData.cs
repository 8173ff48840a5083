/*
 * Enemy name, url and frame size, 64 by 64 unless set.
 */
namespace Server
{
    public class EnemyData
    {
        public readonly string name;
        public readonly string url;
        public readonly float xFrame = 64;
        public readonly float yFrame = 64;
    }
}
