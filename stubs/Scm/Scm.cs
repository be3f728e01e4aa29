// Stand-in for the namespaces Scm.Common and Scm.Common.Utility of an outside library that is not here.
// ModeStrategyNormal.cs names them in using lines only and takes nothing from them (every name it uses is
// declared in the scripts or the engine), so only the namespaces are declared. Compiled with the game.
namespace Scm.Common.Utility { }
