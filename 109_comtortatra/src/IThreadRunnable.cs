/// <summary>
/// Implementers supply one parameterless Run method that returns nothing.
/// </summary>
public interface IThreadRunnable
{
	void Run();
}
