// Stand-in for the I2 Localization asset: the game names its namespace in using lines and calls
// nothing of it. Compiled with the game (src/Game.csproj).
namespace I2.Loc { }
