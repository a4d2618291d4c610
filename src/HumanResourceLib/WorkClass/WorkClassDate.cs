/*
 * Holds one record of six strings and one integer, each behind a property that reads and writes
 * its own field with no checks.
 */
namespace HumanResourceLib.WorkClass {
    public class WorkClassDate {
        private string _oaId;
        private string _name;
        private string _term;
        private int _isPlan;
        private string _aShift;
        private string _remark;
        private string _aShiftCode;

        public WorkClassDate() {
        }

        public string OAID {
            get => _oaId;
            set => _oaId = value;
        }

        public string Name {
            get => _name;
            set => _name = value;
        }

        public string Term {
            get => _term;
            set => _term = value;
        }

        /// <summary>
        /// IS_Plan is the only int here, so it reads 0 when never set, while the string properties
        /// read null.
        /// </summary>
        public int IS_Plan {
            get => _isPlan;
            set => _isPlan = value;
        }

        public string aShift {
            get => _aShift;
            set => _aShift = value;
        }

        public string Remark {
            get => _remark;
            set => _remark = value;
        }

        /// <summary>
        /// ashiftcode and aShift use separate fields; setting one leaves the other unchanged, so
        /// callers must keep them consistent themselves.
        /// </summary>
        public string ashiftcode {
            get => _aShiftCode;
            set => _aShiftCode = value;
        }
    }
}
