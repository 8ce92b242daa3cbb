/* Stand-in for niskyline_testmon_store.dll: keeps results and steps while offline. Each result is a
 * folder Store/results/<id> with result.json, updates.jsonl, steps.jsonl, step-updates.jsonl and,
 * once finalized, the marker ready-to-post. */
#include "store.h"

typedef struct { const char *StatusType; const char *StatusName; } SharedStatus;
typedef struct { const char *Name; const char *ValueJson; } SharedNamedValue;
typedef struct { SharedNamedValue *NamedValues; uint64_t NamedValuesLength; } SharedNamedValueArray;
typedef struct { const char *Text; SharedProperties *Parameters; uint64_t ParametersLength; } SharedStepData;

typedef struct {
    SharedStatus *Status;
    const char *StartedAt, *ProgramName, *SystemId, *HostName, *Oper, *SerialNumber, *PartNumber;
    double TotalTimeInSeconds;
    const char *Keywords, *FileIds;
    SharedProperties Properties;
} SharedTestResult;

typedef struct {
    const char *Id;
    SharedTestResult Result;
} SharedResultUpdateRequest;

typedef struct {
    const char *StepId, *ParentId, *ResultId, *Name, *StepType, *StartedAt;
    double TotalTimeInSeconds;
    SharedNamedValueArray *Inputs, *Outputs;
    SharedStatus *Status;
    const char *DataModel;
    SharedStepData *Data;
} SharedTestStep;

typedef struct {
    const char *StepId, *ResultId, *Name, *StepType, *StartedAt;
    double TotalTimeInSeconds;
    SharedNamedValueArray *Inputs, *Outputs;
    SharedStatus *Status;
    const char *DataModel;
    SharedStepData *Data;
} SharedStepUpdateRequest;

void *CreateInstance(void) { return store_create(""); }

void FreeInstance(void *store) { free(store); }

static void put_status(FILE *f, const SharedStatus *status)
{
    fputs("\"status\":", f);
    if (!status) { fputs("null,", f); return; }
    fputc('{', f);
    put_field(f, "statusType", status->StatusType);
    fputs("\"statusName\":", f);
    put_string(f, status->StatusName);
    fputs("},", f);
}

static void put_named_values(FILE *f, const char *name, const SharedNamedValueArray *values)
{
    fprintf(f, "\"%s\":[", name);
    for (uint64_t i = 0; values && i < values->NamedValuesLength; i++) {
        fputs(i ? ",{" : "{", f);
        put_field(f, "name", values->NamedValues[i].Name);
        fputs("\"value\":", f);
        fputs(values->NamedValues[i].ValueJson ? values->NamedValues[i].ValueJson : "null", f);
        fputc('}', f);
    }
    fputs("],", f);
}

static void put_result(FILE *f, const SharedTestResult *r)
{
    put_status(f, r->Status);
    put_field(f, "startedAt", r->StartedAt);
    put_field(f, "programName", r->ProgramName);
    put_field(f, "systemId", r->SystemId);
    put_field(f, "hostName", r->HostName);
    put_field(f, "operator", r->Oper);
    put_field(f, "serialNumber", r->SerialNumber);
    put_field(f, "partNumber", r->PartNumber);
    fprintf(f, "\"totalTimeInSeconds\":%.17g,", r->TotalTimeInSeconds);
    put_raw(f, "keywords", r->Keywords);
    put_raw(f, "fileIds", r->FileIds);
    fputs("\"properties\":", f);
    put_properties(f, &r->Properties);
}

static void put_step(FILE *f, const char *stepId, const char *resultId, const char *name, const char *stepType,
    const char *startedAt, double totalTime, const SharedNamedValueArray *inputs, const SharedNamedValueArray *outputs,
    const SharedStatus *status, const char *dataModel, const SharedStepData *data)
{
    put_field(f, "stepId", stepId);
    put_field(f, "resultId", resultId);
    put_field(f, "name", name);
    put_field(f, "stepType", stepType);
    put_field(f, "startedAt", startedAt);
    fprintf(f, "\"totalTimeInSeconds\":%.17g,", totalTime);
    put_named_values(f, "inputs", inputs);
    put_named_values(f, "outputs", outputs);
    put_status(f, status);
    put_field(f, "dataModel", dataModel);
    fputs("\"data\":", f);
    if (!data) { fputs("null}\n", f); return; }
    fputc('{', f);
    put_field(f, "text", data->Text);
    fputs("\"parameters\":[", f);
    for (uint64_t i = 0; i < data->ParametersLength; i++) {
        if (i) fputc(',', f);
        put_properties(f, &data->Parameters[i]);
    }
    fputs("]}}\n", f);
}

int CreateResult(Store *store, SharedTestResult result, char *idBuffer)
{
    char id[64];
    new_id(id, "offline");
    char sub[128];
    snprintf(sub, sizeof sub, "results/%s", id);
    FILE *f = open_record(store, sub, "result.json", "w");
    if (!f) return 1;
    fputs("{\"id\":", f);
    put_string(f, id);
    fputc(',', f);
    put_result(f, &result);
    fputs("}\n", f);
    fclose(f);
    strcpy(idBuffer, id);
    return 0;
}

/* Records are appended to the folder of the result they name. */
static FILE *open_result_record(Store *store, const char *resultId, const char *name)
{
    char sub[4096];
    if (!resultId) return NULL;
    snprintf(sub, sizeof sub, "results/%s", resultId);
    return open_record(store, sub, name, "a");
}

int UpdateResult(Store *store, SharedResultUpdateRequest update)
{
    FILE *f = open_result_record(store, update.Id, "updates.jsonl");
    if (!f) return 2;
    fputs("{\"id\":", f);
    put_string(f, update.Id);
    fputc(',', f);
    put_result(f, &update.Result);
    fputs("}\n", f);
    fclose(f);
    return 0;
}

int CreateStep(Store *store, SharedTestStep step)
{
    FILE *f = open_result_record(store, step.ResultId, "steps.jsonl");
    if (!f) return 3;
    fputc('{', f);
    put_field(f, "parentId", step.ParentId);
    put_step(f, step.StepId, step.ResultId, step.Name, step.StepType, step.StartedAt, step.TotalTimeInSeconds,
        step.Inputs, step.Outputs, step.Status, step.DataModel, step.Data);
    fclose(f);
    return 0;
}

int UpdateStep(Store *store, SharedStepUpdateRequest step)
{
    FILE *f = open_result_record(store, step.ResultId, "step-updates.jsonl");
    if (!f) return 4;
    fputc('{', f);
    put_step(f, step.StepId, step.ResultId, step.Name, step.StepType, step.StartedAt, step.TotalTimeInSeconds,
        step.Inputs, step.Outputs, step.Status, step.DataModel, step.Data);
    fclose(f);
    return 0;
}

int FinalizeResult(Store *store, const char *id)
{
    FILE *f = open_result_record(store, id, "ready-to-post");
    if (!f) return 5;
    fclose(f);
    return 0;
}
