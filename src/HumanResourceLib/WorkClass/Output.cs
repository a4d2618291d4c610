/*
 * Holds three strings, MsgId, Msg and Result, each a plain get/set over its own field; all stay
 * null until set, since the constructor assigns nothing.
 */
namespace HumanResourceLib.WorkClass {
    public class Output {
        private string _msgId;
        private string _msg;
        private string _result;

        public Output() {
        }

        public string MsgId {
            get => _msgId;
            set => _msgId = value;
        }

        public string Msg {
            get => _msg;
            set => _msg = value;
        }

        public string Result {
            get => _result;
            set => _result = value;
        }
    }
}
