using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

#pragma warning disable


// デバッグ機能
public class DebugUtils
{
    //エラー発生箇所リスト　通常リストにはいらない
    public class LogDelay
    {

        private struct LogString
        {
            public int m_type;
            public string m_log;
        }

        //-------------------------------------------
        static LogDelay m_inst;
        private List<LogString> m_listLog;

        //-------------------------------------------
        // Ctor / Dtor
        private LogDelay() { this.m_listLog = new List<LogString>(); }

        public static void create() { m_inst = new LogDelay(); }
        
        public static void dest()   { m_inst = null; }

        //--------------------------------------------
        // ログ出力
        [Conditional("DISP_DEBUG_LOG")]
        public static void LogNormal(string log)
        {
        }


        [Conditional("DISP_DEBUG_LOG")]
        public static void LogWarning(string log)
        {
        }


        [Conditional("DISP_DEBUG_LOG")]
        public static void LogError(string log)
        {
        }

        //--------------------------------------------
        // 上記ログタブLogメソッド内部で処理される
        public static void LogNormalFunc(string log)
        {
#if DISP_DEBUG_LOG

            Debug.Log( "ログ : " + log );
#endif
        }


        public static void LogWarningFunc(string log)
        {
#if DISP_DEBUG_LOG
            Debug.LogWarning( "<color=#ff8c00>ログ : " + log + "</color>");
#endif  // DISP_DEBUG_LOG

        }

        
        public static void LogErrorFunc(string log)
        {
#if DISP_DEBUG_LOG
            Debug.LogError( "<color=#ff0000>エラー : " + log + "</color>" );
#endif  // DISP_DEBUG_LOG
        }


        // ディレイログ情報 (現在使っていない)
        public static void update()
        {

        }

    }


    //--------------------------------------------
    // ログ機能

    [Conditional("DISP_DEBUG_LOG")]
    public static void Log( string log, eDebugLogLevel level )
    {
    }

    [Conditional("DISP_DEBUG_LOG")]
    public static void LogNormal( string log )
    {
#if DISP_DEBUG_LOG
        UnityEngine.Debug.Log( "ログ: " + log );
#endif
    }


    [Conditional("DISP_DEBUG_LOG")]
    public static void LogWarning( string log )
    {
#if DISP_DEBUG_LOG
        UnityEngine.Debug.LogWarning( log );
#endif
    }


    [Conditional("DISP_DEBUG_LOG")]
    public static void LogError( string log )
    {
#if DISP_DEBUG_LOG
        UnityEngine.Debug.LogError( log );
#endif
    }


    // Nullcheck用(Project Settings->Player->Scripting Define Symbols)
    [Conditional("DISP_DEBUG_LOG")]
    public static void WarningIsNotNull<T>(T p)
    {
        if (p == null)
        {
            LogWarning("p is null");
        }
    }


    // Nullcheck用(Project Settings->Player->Scripting Define Symbols)
    [Conditional("DISP_DEBUG_LOG")]
    public static void AssertIsNotNull<T>(T p)
    {
        if (p == null)
        {
            LogError("p is null");
        }
    }


    // Nullcheck用(Project Settings->Player->Scripting Define Symbols)
    [Conditional("DISP_DEBUG_LOG")]
    public static void AssertArrayOutOfRange(int idx, int len)
    {
        if (len <= idx)
        {
            LogError("idx = " + idx + " 配列の添え字が範囲外");
        }
    }


    [Conditional("DISP_DEBUG_LOG")]
    public static void Assert(bool condition, string msg)
    {
        if (!condition)
        {
            StackFrame frame = new StackFrame(1, true);
            string fileName = frame.GetFileName();
            int lineNumber = frame.GetFileLineNumber();
        }
    }


    // ヒープ残量
    public static float getUsedMemoryMB()
    {
        uint curMemSize = UnityEngine.Profiler.usedHeapSize;
        float curMBSize = (float)curMemSize / (1024f * 1024f);

        return curMBSize;
    }

}
