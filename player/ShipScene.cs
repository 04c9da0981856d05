namespace Player
{
    // The Ship location scene.
    public static class ShipScene
    {
        public static void Build()
        {
            Location.Build<ShipScreen>("ship");
        }
    }
}
