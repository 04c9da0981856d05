namespace Player
{
    // The Rocket location scene.
    public static class RocketScene
    {
        public static void Build()
        {
            Location.Build<RocketScreen>("rocket");
        }
    }
}
