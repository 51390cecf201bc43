// Replacement for the Dialogue System's Lua layer, handing the Lua to MoonSharp (one script for the
// game), with only the members that src/ and the example host call. The conversation database and its
// UI are game assets, not in this project: DialogueManager only records the conversation last started.
using System;
using System.IO;
using System.Reflection;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class Lua
    {
        internal static readonly Script script;

        static Lua()
        {
            // MoonSharp takes the UnityEngine stand-in for Unity and prints that it finds no Unity assets
            // to load Lua files from; the game loads none, so that line is kept off the screen.
            var screen = Console.Out;
            Console.SetOut(TextWriter.Null);
            script = new Script();
            Console.SetOut(screen);
            script.DoString("Variable = {}");
        }

        public struct Result
        {
            readonly DynValue value;
            public Result(DynValue value) { this.value = value; }
            public int AsInt => (int)(value.CastToNumber() ?? 0);
            public string AsString => value.CastToString();
        }

        public static Result Run(string luaCode) => new Result(script.DoString(luaCode));

        public static void RegisterFunction(string functionName, object target, MethodInfo method) =>
            script.Globals[functionName] = CallbackFunction.FromMethodInfo(script, method, target);

        public static void UnregisterFunction(string functionName) => script.Globals.Remove(functionName);
    }

    public static class DialogueLua
    {
        static Table Variable => Lua.script.Globals.Get("Variable").Table;
        public static void SetVariable(string variable, object value) => Variable.Set(variable, DynValue.FromObject(Lua.script, value));
        public static Lua.Result GetVariable(string variable) => new Lua.Result(Variable.Get(variable));
    }

    public static class DialogueManager
    {
        public static string lastConversationStarted;
        public static void StartConversation(string title) => lastConversationStarted = title;
    }

    public class Usable : MonoBehaviour
    {
        /// <summary>The prompt that the player sees at this object.</summary>
        public string overrideUseMessage;
    }
}
