// Stand-in for VIDE Dialogues: VIDE_Assign names a dialogue; VIDE_Data.VD walks its nodes, read
// from Resources/Dialogues/<name>.xml:
//   <dialogue>
//     <node id="0" tag="speaker"> <comment id="speechId" extraData="..." next="1"/> <var name="Type_Name" value="v"/> </node>
//     <action id="1" target="GameObjectName" method="Method" param="value" pause="false" next="2"/>
//   </dialogue>
// Next() follows the chosen comment (commentIndex); an action node calls its method on the
// scene's object of that name and goes on unless it pauses (then nodeData keeps the last dialogue
// node's data with pausedAction set); next="-1" (or none) ends.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;

public class VIDE_Assign : MonoBehaviour
{
    public string assignedDialogue = string.Empty;
    public int overrideStartNode = -1;

    public void AssignNew(string dialogueName)
    {
        assignedDialogue = dialogueName;
    }
}

namespace VIDE_Data
{
    public static class VD
    {
        public class NodeData
        {
            public int nodeID;
            public string tag = string.Empty;
            public bool isEnd;
            public bool isPlayer = true;
            public bool pausedAction;
            public string[] comments = new string[0];
            public string[] extraData = new string[0];
            public Dictionary<string, object> extraVars = new Dictionary<string, object>();
            public int commentIndex;

            internal int[] m_next = new int[0];
            internal string m_target;
            internal string m_method;
            internal string m_param;
            internal bool m_isAction;
        }

        private static Dictionary<int, XmlElement> s_nodes;

        public static bool isActive { get; private set; }
        public static NodeData nodeData { get; private set; }
        public static string assignedDialogue { get; private set; }

        private static NodeData Read(int id)
        {
            if (id < 0 || !s_nodes.TryGetValue(id, out XmlElement e))
                return new NodeData { nodeID = id, isEnd = true };
            NodeData data = new NodeData { nodeID = id };
            if (e.Name == "action")
            {
                data.m_isAction = true;
                data.pausedAction = e.GetAttribute("pause") == "true";
                data.m_target = e.GetAttribute("target");
                data.m_method = e.GetAttribute("method");
                data.m_param = e.HasAttribute("param") ? e.GetAttribute("param") : null;
                data.m_next = new[] { NextOf(e) };
                return data;
            }
            data.tag = e.GetAttribute("tag");
            List<XmlElement> comments = e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == "comment").ToList();
            data.comments = comments.Select(c => c.GetAttribute("id")).ToArray();
            data.extraData = comments.Select(c => c.GetAttribute("extraData")).ToArray();
            data.m_next = comments.Select(NextOf).ToArray();
            foreach (XmlElement v in e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == "var"))
                data.extraVars[v.GetAttribute("name")] = v.GetAttribute("value");
            return data;
        }

        private static int NextOf(XmlElement e)
        {
            return e.HasAttribute("next") ? int.Parse(e.GetAttribute("next"), CultureInfo.InvariantCulture) : -1;
        }

        public static NodeData BeginDialogue(VIDE_Assign diagToLoad)
        {
            TextAsset asset = Resources.Load<TextAsset>("Dialogues/" + diagToLoad.assignedDialogue);
            if (asset == null)
            {
                Debug.LogError("VIDE: no dialogue named " + diagToLoad.assignedDialogue);
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            s_nodes = doc.DocumentElement.ChildNodes.OfType<XmlElement>().ToDictionary(e => int.Parse(e.GetAttribute("id"), CultureInfo.InvariantCulture));
            assignedDialogue = diagToLoad.assignedDialogue;
            isActive = true;
            int start = diagToLoad.overrideStartNode >= 0 && s_nodes.ContainsKey(diagToLoad.overrideStartNode) ? diagToLoad.overrideStartNode : 0;
            nodeData = Read(start);
            return nodeData;
        }

        public static void EndDialogue()
        {
            isActive = false;
            nodeData = null;
            s_nodes = null;
        }

        private static int Target(NodeData node, int commentIndex)
        {
            if (node.m_next.Length == 0)
                return -1;
            return node.m_next[Mathf.Clamp(commentIndex, 0, node.m_next.Length - 1)];
        }

        /// <summary>
        /// Moves to where the chosen comment leads, running the action nodes on the way.
        /// </summary>
        public static NodeData Next()
        {
            if (!isActive || nodeData == null)
                return nodeData;
            NodeData last = nodeData;
            NodeData next = Read(Target(nodeData, nodeData.m_isAction ? 0 : nodeData.commentIndex));
            while (next.m_isAction)
            {
                nodeData = next;
                GameObject target = GameObject.Find(next.m_target);
                if (target == null)
                    Debug.LogError("VIDE: no object named " + next.m_target);
                else
                    target.SendMessage(next.m_method, next.m_param, SendMessageOptions.RequireReceiver);
                if (!isActive)
                    return nodeData;
                if (next.pausedAction)
                {
                    // Paused on the action: the data stays the last dialogue node's, flagged as
                    // paused; the next Next() goes on from the action.
                    nodeData = new NodeData
                    {
                        nodeID = last.nodeID, tag = last.tag, isPlayer = last.isPlayer, pausedAction = true,
                        comments = last.comments, extraData = last.extraData, extraVars = last.extraVars,
                        m_next = next.m_next, m_isAction = true
                    };
                    return nodeData;
                }
                next = Read(next.m_next[0]);
            }
            nodeData = next;
            return nodeData;
        }

        /// <summary>
        /// The node that comment commentIndex of the current node leads to, without moving.
        /// </summary>
        public static NodeData GetNext(bool skipActions, bool skipPaused, int commentIndex)
        {
            if (!isActive || nodeData == null)
                return new NodeData { isEnd = true };
            int id = Target(nodeData, commentIndex);
            return id == nodeData.nodeID ? nodeData : Read(id);
        }
    }
}
