namespace CoreApi.Models;

/// <summary>
/// A printer of the Impressoras setting, handed on as it is by Config.
/// </summary>
public class Impressora
{
}
