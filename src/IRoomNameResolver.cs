/// <summary>
/// Converts between a map id ("seek" name) and a unique full room name.
/// </summary>
public interface IRoomNameResolver
{
    string SeekToFull(string seekMapName);

    string FullToSeek(string roomName);
}
