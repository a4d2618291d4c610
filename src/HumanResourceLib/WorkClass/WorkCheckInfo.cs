/*
 * Groups four values: a string funcId, a list of objects, a Paras instance and a string
 * accessToken, each with a plain get/set and all null until set.
 */
using System;
using System.Collections.Generic;

namespace HumanResourceLib.WorkClass {
    public class WorkCheckInfo {
        private List<Object> _bizData;
        private string _funcId;
        private Paras _paras;
        private string _accessToken;

        public WorkCheckInfo() {
        }

        public string funcId {
            get => _funcId;
            set => _funcId = value;
        }

        /// <summary>
        /// Typed List&lt;Object&gt;, so it can hold any mix of items; the setter keeps the caller's
        /// list reference rather than copying it, and the constructor creates no list.
        /// </summary>
        public List<Object> bizData {
            get {
                return _bizData;
            }

            set {
                _bizData = value;
            }
        }

        public Paras paras {
            get => _paras;
            set => _paras = value;
        }

        public string accessToken {
            get => _accessToken;
            set => _accessToken = value;
        }
    }
}
