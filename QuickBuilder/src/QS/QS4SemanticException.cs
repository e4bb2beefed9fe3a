/*
 * Exception type with no message or extra data, used for semantic errors.
 */
using System;

namespace QuickBuilder.QS {
    public class QS4SemanticException : Exception {

        public QS4SemanticException() {
        }


    }
}
