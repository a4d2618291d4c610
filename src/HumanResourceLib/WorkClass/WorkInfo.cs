/*
 * Holds six strings for one record; like the other classes in this namespace, each property maps
 * directly to its own field.
 */
namespace HumanResourceLib.WorkClass {
    public class WorkInfo {
        private string _oaId;
        private string _name;
        private string _term;
        private string _objName;
        private string _objCode;
        private string _xValue;

        public WorkInfo() {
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
        /// Objname and objcode are independent fields; nothing keeps them in step.
        /// </summary>
        public string Objname {
            get => _objName;
            set => _objName = value;
        }

        public string objcode {
            get => _objCode;
            set => _objCode = value;
        }

        /// <summary>
        /// xvalue is stored as text, so any numeric meaning must be parsed by its reader; it is
        /// null until set.
        /// </summary>
        public string xvalue {
            get => _xValue;
            set => _xValue = value;
        }
    }
}
