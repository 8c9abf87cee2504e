// Stand-in for the game, which is another program: prints the folder and the class path it runs
// with, then each argument on a line of its own.
package com.weltevel.langlalau;

public class DesktopLauncher {
    public static void main(String[] args) {
        System.out.println(System.getProperty("user.dir"));
        System.out.println(System.getProperty("java.class.path"));
        for (String arg : args) {
            System.out.println(arg);
        }
    }
}
