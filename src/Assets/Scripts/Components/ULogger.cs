// Log of the scripts : the global Debug's calls
public class ULogger : Debug
{
}
