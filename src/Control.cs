/*
 * Wraps one cmd string; the parameterless constructor leaves it null.
 */
using UnityEngine;

public class Control {
    public string cmd;
    public Control()
    { }

    public Control(string cmd)
    {
        this.cmd = cmd;
    }
}
