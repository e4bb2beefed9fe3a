/* Postamble: objects, the symbol table and the EtherCAT slave mapping */
//--QS4TYPES--//
//--QS4OBJECTS--//

void *__QS4OBJECTS[] = {
//--QS4OBJECTSTABLE--//
};
int __QS4OBJECTTYPES[] = {
//--QS4OBJECTSTYPES--//
};

/* register, property, flags, name */
QS4SYMBOL __QS4SYMBOLTABLE[] = {
//--QS4SYMBOLTABLE--//
};
//--QS4SYMBOLTABLEN--//
//--QS4SYMBOLTABLEGUID--//

int __e_slave_read_DIN[] = {
//--QS4ECATSLAVE_READ_DIN--//
};
int __e_slave_read_DOUT[] = {
//--QS4ECATSLAVE_READ_DOUT--//
};
int __e_slave_read_AIN[] = {
//--QS4ECATSLAVE_READ_AIN--//
};
int __e_slave_read_AOUT[] = {
//--QS4ECATSLAVE_READ_AOUT--//
};
int __e_slave_read_REG_INT[] = {
//--QS4ECATSLAVE_READ_REG_INT--//
};
int __e_slave_read_REG_FLOAT[] = {
//--QS4ECATSLAVE_READ_REG_FLOAT--//
};
int __e_slave_read_REG_DOUBLE[] = {
//--QS4ECATSLAVE_READ_REG_DOUBLE--//
};
int __e_slave_write_DOUT[] = {
//--QS4ECATSLAVE_WRITE_DOUT--//
};
int __e_slave_write_AOUT[] = {
//--QS4ECATSLAVE_WRITE_AOUT--//
};
int __e_slave_write_REG_INT[] = {
//--QS4ECATSLAVE_WRITE_REG_INT--//
};
int __e_slave_write_REG_FLOAT[] = {
//--QS4ECATSLAVE_WRITE_REG_FLOAT--//
};
int __e_slave_write_REG_DOUBLE[] = {
//--QS4ECATSLAVE_WRITE_REG_DOUBLE--//
};
//--QS4ECATSLAVE_PDO_SIZES--//
