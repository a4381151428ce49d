// The start: builds scene 0 as Unity would and reads one typed command a line (see README).
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "save");
        string line;
        while (!Host.Quitted && (line = System.Console.ReadLine()) != null)
            Host.Command(line);
        if (!Host.Quitted) Host.Command("quit");
    }
}
