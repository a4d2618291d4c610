/*
 * Holds seven strings for one record, each behind a property that reads and writes its own field
 * with no checks or conversion.
 */
namespace HumanResourceLib.WorkClass {
    public class WorkCheckDate {
        private string _oaId;
        private string _name;
        private string _term;
        private string _aType;
        private string _amount;
        private string _aTypeCode;
        private string _remark;

        public WorkCheckDate() {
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

        public string aType {
            get => _aType;
            set => _aType = value;
        }

        /// <summary>
        /// Amount is kept as a string, so any parsing or range check falls to whoever reads it.
        /// </summary>
        public string Amount {
            get => _amount;
            set => _amount = value;
        }

        /// <summary>
        /// The names aType and atypecode differ in casing and stay as they are; renaming either
        /// changes the public member name callers use.
        /// </summary>
        public string atypecode {
            get => _aTypeCode;
            set => _aTypeCode = value;
        }

        public string Remark {
            get => _remark;
            set => _remark = value;
        }
    }
}
