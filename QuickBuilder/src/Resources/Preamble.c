/*
 * qs4.c - the step program of one controller, written by the translator.
 * Preamble: the controller runtime's interface, then the tables the translator
 * writes after each marker line (QS4Translate.addGeneratedCCode).
 */
#include "tx_api.h"
#include "qs4.h"

/* QS_name reads, QSW_name(x) writes a resource */
//--QS4CDEFS--//

/* scaling of the analog inputs and outputs */
//--QS4TABLES--//

/* motion script blocks and parameters of each IPM */
//--QS4IPM--//

void process_INIT(TASK *task);
int process_CTABLE(STDVAL value, TASK *task);
void process_ATABLE(STDVAL value, TASK *task);
