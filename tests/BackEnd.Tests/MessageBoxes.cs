/*
 * Lets tests drive forms that show message boxes, recording each box's text and answering it. The
 * assembly attribute here makes all test classes run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs a UI action under Mono WinForms and answers each message box it opens, keeping its text.
    /// </summary>
    static class MessageBoxes
    {
        public static List<string> Answer(Action action, DialogResult answer = DialogResult.OK)
        {
            List<string> texts = new List<string>();
            // A WinForms timer ticks on this thread's message loop, which a modal box keeps
            // pumping while action is blocked inside it.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // Reads the private msgbox_text field of Mono's MessageBoxForm by reflection;
                    // setting DialogResult then closes the box.
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }
    }
}
