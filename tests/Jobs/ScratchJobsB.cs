using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchJobsB : JobTest
{
    readonly ITestOutputHelper m_out;
    public ScratchJobsB(ITestOutputHelper o) { m_out = o; }

    [Fact]
    public void Explore()
    {
        PastTutorial();
        if (File.Exists("/tmp/jbscratch/prefs")) foreach (string l in File.ReadAllLines("/tmp/jbscratch/prefs")) { var kv = l.Split('='); PlayerPrefs.SetInt(kv[0], int.Parse(kv[1])); }
        EngineHost.Log = m => m_out.WriteLine("LOG " + m);
        foreach (string line in File.ReadAllLines("/tmp/jbscratch/cmds"))
        {
            if (line.Trim().Length == 0) continue;
            m_out.WriteLine("> " + line);
            if (line == "restart") { Restart(); m_out.WriteLine("restarted"); continue; }
            if (line.StartsWith("name ")) { foreach (var go in EngineHost.LiveObjects().Where(g => g.name == line.Substring(5))) { string path = go.name; for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path; m_out.WriteLine("NAME " + path + " active=" + go.activeInHierarchy + " comps=" + string.Join(",", go.GetComponents<Component>().Select(c => c.GetType().Name))); } continue; }
            if (line.StartsWith("dump ")) { foreach (var go in EngineHost.LiveObjects()) { var c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == line.Substring(5)); if (c != null) { string path = go.name; for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path; m_out.WriteLine("DUMP " + path + " active=" + go.activeInHierarchy + " self=" + go.activeSelf); } } continue; }
            try { m_out.WriteLine(Commands.Execute(line)); }
            catch (Exception e) { m_out.WriteLine("ERROR " + e); }
            foreach (var x in EngineHost.Exceptions) m_out.WriteLine("EXC " + x);
            EngineHost.Exceptions.Clear();
        }
    }
}
