public static class CONSTANTS
{
    // Fuel tank sizes (PlayerData.MaxFuel) that FuelDisplay has a bar for.
    public const int THREE_FUEL = 3;
    public const int FOUR_FUEL = 4;
    public const int FIVE_FUEL = 5;
}
