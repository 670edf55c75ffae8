/*
 * Maps each CommandType to a builder function, and Create looks the type up and invokes it, so
 * each call yields a new TCPChecker or UDPChecker rather than a shared instance.
 */
using System;
using System.Collections.Generic;

namespace AssistTool.src.Command
{
    class CommandFactory
    {
        /// <summary>
        /// 監視方式毎の処理マップ
        /// </summary>
        private Dictionary<CommandType, Func<IPortCheckCommand>> command_map_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandFactory()
        {
            command_map_ = new Dictionary<CommandType, Func<IPortCheckCommand>>
            {
                { CommandType.TCP,   () => { return new TCPChecker(); } },   // TCPチェック
                { CommandType.UDP,   () => { return new UDPChecker(); } },   // UDPチェック
                { CommandType.UNKNOWN,   () => { return null; } },           // 不明
            };
        }

        /// <summary>
        /// クラスの作成
        /// </summary>
        /// <param name="type"> ポートチェックタイプ </param>
        /// <returns> 作成結果 </returns>
        public IPortCheckCommand Create(CommandType type)
        {
            IPortCheckCommand command = null;
            Func<IPortCheckCommand> func = null;

            // UNKNOWN maps to a builder that returns null, and unmapped values fail the lookup, so
            // both give null; PortCheckExecuter treats null as failure and exits with -1.
            if( command_map_.TryGetValue(type, out func) == true )
            {
                command = func();
            }

            return command;
        }
    }
}
