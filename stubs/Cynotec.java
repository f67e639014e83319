// Stand-in for cynotec.jar, the Java program that the launcher starts and that this
// repository does not hold: it reports the file it was asked to open.
public class Cynotec
{
    public static void main(String[] args)
    {
        if (args.length > 0)
        {
            System.out.println("Cynotec opens: " + args[0]);
        }
        else
        {
            System.out.println("Cynotec starts with no file");
        }
    }
}
