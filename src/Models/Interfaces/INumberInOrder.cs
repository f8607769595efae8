namespace Models.Interfaces;

public interface INumberInOrder
{
    /// <summary>
    /// Номер строки по порядку.
    /// </summary>
    long Order { get; }
}
